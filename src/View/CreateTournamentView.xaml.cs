/*
 * Sets up a page for creating a tournament, bound to its own view model, which it asks to load
 * fish types and then tournament modes each time the page appears. It also listens for a
 * "ScrollToTop" message from the view model and, in response, scrolls the page back to the top.
 */
using System;
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTournamentView : ContentPage
    {
        private CreateTournamentViewModel _viewModel;
        public CreateTournamentView()
        {
            _viewModel = new CreateTournamentViewModel();
            BindingContext = _viewModel;
            InitializeComponent();

            // The final null argument puts no source filter on the subscription, so a
            // "ScrollToTop" message from any CreateTournamentViewModel instance scrolls this page.
            MessagingCenter.Subscribe<CreateTournamentViewModel>(this, "ScrollToTop", sender =>
            {
                ScrollToTop();
            }, null);
        }
        void ScrollToTop()
        {
            // The scroll is queued on the main thread because the message may arrive on another
            // thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await TournamentScrollView.ScrollToAsync(0, 0, true);
            });
        }
        /// <summary>
        /// Both lists load one after the other before the base handler runs.
        /// </summary>
        protected override async void OnAppearing()
        {
            await _viewModel.PopulateFishtypes();
            await _viewModel.PopulateTournamentModes();
            base.OnAppearing();
        }
    }
}
