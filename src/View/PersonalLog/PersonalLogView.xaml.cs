/*
 * Code-behind for a page showing a personal log feed bound to the view model passed to its
 * constructor. Tapping a feed image stores the image's URL and orientation on the view model and
 * opens a popup, which a tap on the popup image or a button closes. Each list cell's Delete and
 * Edit context actions are rebuilt whenever the cell's binding context changes. Appearing awaits
 * view model initialization before tracking the view.
 */
namespace AlsaNex.View.PersonalLog
{
    using Common.Analytics;
    using System;
    using System.ComponentModel;
    using Localization;
    using Syncfusion.XForms.PopupLayout;
    using ViewModel.PersonalLog;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalLogView : ContentPage
    {
        private readonly PersonalLogFeedViewModel _viewmodel = null;

        public PersonalLogView(PersonalLogFeedViewModel viewModel)
        {
            Title = AppResources.Latest;
            _viewmodel = viewModel;
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the view model.
            BindingContext = _viewmodel;
        }
        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            if (args is TappedEventArgs tappedEventArgs)
            {
                object parameter = tappedEventArgs.Parameter;

                if (parameter == null)
                {
                    // A tap with no parameter only resets the selection and does not open the
                    // popup.
                    _viewmodel.SelectedImageUrl = string.Empty;
                    _viewmodel.SelectedImageIsLandscape = true;
                }
                else
                {
                    var imageInfo = parameter as Tuple<string, int?, int?>;

                    // Landscape when the third item is less than the second, e.g. 1920 and 1080
                    // give true; a null in either makes the lifted comparison false.
                    _viewmodel.SelectedImageIsLandscape = imageInfo.Item3 < imageInfo.Item2;
                    _viewmodel.SelectedImageUrl = imageInfo.Item1;
                    this.imagePopop.Show(false);
                }
            }
        }

        void ImagePopop_Closing(object sender, CancelEventArgs e)
        {

        }

        void OnPopupImageTapped(object sender, EventArgs e)
        {
            // Both flags are cleared, so the popup is closed and also hidden.
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }
        protected override async void OnAppearing()
        {
            await _viewmodel.Init();
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypePersonalLogFeedView);
            base.OnAppearing();
        }

        public async void OnDelete(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;

            var confirm = await DisplayAlert(AppResources.Delete, AppResources.Confirm, AppResources.Ok, AppResources.Cancel);
            if (!confirm)
            {
                return;
            }

            // CommandParameter holds the catch Id set when the cell's actions were built; the list
            // is refreshed afterwards so the deleted catch disappears.
            await _viewmodel.DeleteCatch((int)menuItem.CommandParameter);
            await _viewmodel.RefreshList();
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            // This tests the page's binding context, not the cell's, which is read below.
            if (BindingContext == null)
            {
                return;
            }
            ViewCell viewCell = (ViewCell)sender;

            var feedItem = viewCell.BindingContext as Model.PersonalLogFeedItem;
            // Clearing first keeps recycled cells from stacking menu items or keeping actions from
            // an earlier item that cannot be deleted.
            viewCell.ContextActions.Clear();
            if (feedItem != null && _viewmodel.IsPossibleToDeleteCatch(feedItem.CatchItem.Catch.Id))
            {
                MenuItem delete = new MenuItem { Text = AppResources.Delete, CommandParameter = feedItem.CatchItem.Catch.Id, IsDestructive = true };
                delete.Clicked += OnDelete;
                viewCell.ContextActions.Add(delete);
                MenuItem edit = new MenuItem { Text = AppResources.Edit, CommandParameter = feedItem.CatchItem.Catch.Id };
                edit.Clicked += (o, args) => _viewmodel.EditCatch((int)((MenuItem)o).CommandParameter);
                viewCell.ContextActions.Add(edit);
            }
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }
    }
}
