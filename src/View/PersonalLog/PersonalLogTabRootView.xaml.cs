/*
 * Shows the user's personal log as tabs. Each time the page appears it first asks for location
 * permission and stops with an alert if that is refused. On the first appearance with permission
 * granted, it loads the user's catch log and adds a feed tab and a map tab built from that log.
 */
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.PersonalLog;
using AlsaNex.ViewModel.Tournament;
using Plugin.Permissions.Abstractions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.PersonalLog
{
	public partial class PersonalLogTabRootView : TabbedPage
	{
        private readonly PersonaLogTabPageRootViewModel _viewModel;
        private readonly ICatchService _catchService;
        /// <summary>
        /// OnAppearing runs every time the page is shown, so this flag keeps the tabs from being
        /// added again.
        /// </summary>
        bool _firstLoad = true;
        public PersonalLogTabRootView ()
		{
			InitializeComponent ();
            _viewModel = new PersonaLogTabPageRootViewModel();
            _catchService = new CatchService();

            BindingContext = _viewModel;
            Title = AppResources.Mylog;
        }

        protected async override void OnAppearing()
        {
            // On refusal the method returns before the tabs are built and before base.OnAppearing,
            // so the next appearance asks again.
            if (!await PermissionHelper.RequestPermissions(new List<Permission>() { Permission.Location }))
            {
                await DisplayAlert(AppResources.NeedLocationTitle, AppResources.NeedLocationText, AppResources.Ok);
                return;
            }
                
            if (_firstLoad)
            {
                IEnumerable<CatchTournament> catchTournaments = await _catchService.GetUserLog();

                Children.Add(new PersonalLogView(new PersonalLogFeedViewModel()));
                Children.Add(new PersonalLogMapView(new PersonalLogMapViewModel(catchTournaments)));

                // Cleared only after both tabs exist.
                _firstLoad = false;
            }
            base.OnAppearing();
        }

    }
}
