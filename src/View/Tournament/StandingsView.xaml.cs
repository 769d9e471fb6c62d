/*
 * Shows a tournament's standings, loading them through the view model on the first appearance only
 * and tracking each appearance. When the view model sends the ShowStandingPopupMenu message, an
 * action sheet offers a single ShowResult entry that asks the view model to open the catcher
 * detail page for that item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlsaNex.Common.Analytics;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    public partial class StandingsView : ContentPage
    {
        private bool _firstLoad = true;
        private readonly StandingsViewModel _viewModel;

        public StandingsView(StandingsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindingContext = _viewModel;

            // The view model asks for the menu through MessagingCenter. The subscription is tied
            // to this page and its view model.
            MessagingCenter.Subscribe<StandingsViewModel, StandingItem>(this, "ShowStandingPopupMenu", async (sender, item) =>
            {
                await ShowPopupMenu(item);
            }, _viewModel);
        }

        protected override async void OnAppearing()
        {
            if (_firstLoad)
            {
                // The flag is cleared before the await, so an appearance during the load does not
                // start a second one.
                _firstLoad = false;
                await _viewModel.OnAppearingAsync();
            }

            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeScoreboard);
            base.OnAppearing();
        }


        private async Task ShowPopupMenu(StandingItem item)
        {
            var actions = new List<string>();
            actions.Add(AppResources.ShowResult);

            // There is no destruction button; cancelling returns the Cancel text, which matches
            // nothing.
            var action = await DisplayActionSheet("", AppResources.Cancel, null, actions.ToArray());
            if (action == AppResources.ShowResult)
            {
                _viewModel.ShowCatcherDetailPage(item);
            }
        }
    }
}
