/*
 * Page that binds a tournament stats view model, loads it when the page appears and records a
 * stats-view analytics hit on each appearance.
 */
using System;
using AlsaNex.Common.Analytics;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatsView : ContentPage
    {
        private readonly StatsViewModel _viewModel;
        /// <summary>
        /// Stays true until the first non-Windows load completes, so later appearances skip
        /// reloading.
        /// </summary>
        private bool _firstLoad = true;

        public StatsView(StatsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            this.BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            // Windows reloads on every appearance, while other platforms load only once.
            if (Device.OS == TargetPlatform.Windows)
            {
                await _viewModel.OnAppearingAsync();
            }
            else
            {
                if (_firstLoad)
                {
                    await _viewModel.OnAppearingAsync();
                    // Set only after the await, so a load that throws leaves the flag true and
                    // retries next time.
                    _firstLoad = false;

                }
            }
            // Runs on every appearance, after any load finishes.
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeStatsView);
            base.OnAppearing();
        }
    }
}
