/*
 * Shows the forecast page, which records an analytics view and then reloads its view model each
 * time it appears; the view model is also the page's binding source.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using AlsaNex.Common.Analytics;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForecastView : ContentPage
    {
        private readonly ViewModel.ForecastViewModel _viewModel;

        public ForecastView()
        {
            _viewModel = new ViewModel.ForecastViewModel();
            // The context is set before InitializeComponent, so the XAML bindings resolve against
            // this view model as they are created.
            BindingContext = _viewModel;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeForecast);

            // This runs on every appearance, not only the first, and only after tracking finishes.
            await _viewModel.Init();

            base.OnAppearing();
        }
    }
}
