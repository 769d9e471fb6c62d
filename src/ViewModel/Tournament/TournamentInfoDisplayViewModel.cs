/*
 * Formats a tournament's information, rules and dates for display, with commands to open a link or
 * copy text. Missing text falls back to AppResources.Missing. A missing date shows "-".
 */
using AlsaNex.Localization;
using AlsaNex.Model;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlsaNex.ViewModel.Tournament
{
    public class TournamentInfoDisplayViewModel : TournamentBaseViewModel
    {
        public TournamentInfoDisplayViewModel(TournamentItem tournamentItem) : base(tournamentItem)
        {
        }

        public string Information => string.IsNullOrEmpty(Tournament.Information) ? AppResources.Missing : Tournament.Information;

        public string Rules => string.IsNullOrEmpty(Tournament.Rules) ? AppResources.Missing : Tournament.Rules;

        /// <summary>
        /// True only when a start date is set.
        /// </summary>
        public bool ShowDates => Tournament.Start != null && Tournament.Start.HasValue;
        public bool ShowInformation => !string.IsNullOrEmpty(Tournament.Information);
        public bool ShowRules => !string.IsNullOrEmpty(Tournament.Rules);

        /// <summary>
        /// Admin details are shown only when the current user is the tournament's admin.
        /// </summary>
        public bool ShowAdminInfo => Tournament.AdminUserId == Common.Settings.Default.CurrentUserId;

        /// <summary>
        /// Dates are formatted in the current UI culture.
        /// </summary>
        public string Start => Tournament.Start.HasValue ? Tournament.Start.Value.ToString(CultureInfo.CurrentUICulture) : "-";
        public string End => Tournament.End.HasValue ? Tournament.End.Value.ToString(CultureInfo.CurrentUICulture) : "-";

        public ICommand TapCommand
        {
            get
            {
                // A new command is created on every read. The bound string parameter is the URL to
                // open.
                return new Command<string>(async args =>
                {
                    await OpenBrowser(args);
                });
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return new Command<string>(async args =>
                {
                    await CopyToClipboard(args);
                });
            }
        }

        async System.Threading.Tasks.Task CopyToClipboard(string data)
        {
            await Clipboard.SetTextAsync(data);
        }

        async System.Threading.Tasks.Task OpenBrowser(string url)
        {
            // The string must be an absolute URI, or the Uri constructor throws before the
            // launcher is called.
            await Launcher.OpenAsync(new System.Uri(url));
        }
    }
}
