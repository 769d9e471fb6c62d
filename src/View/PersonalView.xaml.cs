using System;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalView : ContentPage
    {
        private readonly PersonalViewModel _viewModel;

        public PersonalView()
        {
            _viewModel = new PersonalViewModel(Navigation);
            BindingContext = _viewModel;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Flows that change the list delete the key, so the page reloads on its next
            // appearance; otherwise it reloads at most every three minutes.
            if (AppCache.Instance.Get<string>("personalview_appearing") == null)
            {
                await _viewModel.LoadAsync();
                AppCache.Instance.Set<string>("personalview_appearing", "value", DateTime.Now.AddMinutes(3));
            }

            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypePersonalView);
        }
    }
}
