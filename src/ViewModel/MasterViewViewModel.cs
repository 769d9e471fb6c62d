using System;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.Repository;
using AlsaNex.UserControls.Photo;
using AlsaNex.View;
using AlsaNex.View.Tournament;
using AlsaNex.ViewModel.Base;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// Builds the pages MasterView shows in its flyout and its detail navigation.
    /// </summary>
    public class MasterViewViewModel : BindableViewModel
    {
        /// <summary>
        /// The home page is built once: it is the root of the detail navigation, and pushing the
        /// same instance again leaves the stack as it is instead of adding a second home.
        /// </summary>
        private PersonalView _personalView;

        public Page GetMenuPage() => new MenuView();

        public Page GetForecastPage() => new ForecastView { Title = AppResources.FishingForecastHeadline };

        public Page GetSettingsPage() => new SettingsView();

        public Page GetDetailPage(MenuViewOption menuOption)
        {
            switch (menuOption)
            {
                case MenuViewOption.CreateTournament:
                    return new CreateTournamentView();
                case MenuViewOption.JoinTournament:
                    return new JoinTournamentView();
                case MenuViewOption.RegisterCatchStandalone:
                    return new RegisterCatchViewStandaloneView(new AddPhotoControlViewModel(), null, false);
                case MenuViewOption.EditProfile:
                    return new EditProfileView();
                case MenuViewOption.MenuEditTournamentView:
                    return new MenuEditTournamentView();
                default:
                    return _personalView ?? (_personalView = new PersonalView());
            }
        }

        public Page GetCatchDetailPage(Tuple<TournamentItem, LatestItem> args) => new CatchDetailView(args.Item1, args.Item2);

        public Page GetCatcherDetailPage(Tuple<TournamentItem, StandingItem> args) =>
            new UserDetailView(new UserDetailViewModel(new CatchService(), args.Item1, args.Item2));

        public Page GetTournamentInformationPage(TournamentItem tournament) => new TournamentInfoDisplayView(tournament);
    }
}
