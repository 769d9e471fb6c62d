/*
 * Lists a tournament's latest catches and offers per-catch actions through an action sheet and an
 * image popup. The view model requests the menu by message, ShowPopupMenu asks the view model
 * which actions the user may take, and each chosen action calls back into it, reloading the list
 * after deletes and disqualification changes. On appearance the list is refreshed at most once per
 * three minutes per tournament, using a marker in the shared AppCache.
 */
using System;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Localization;
using AlsaNex.Model;
using System.Threading.Tasks;
using AlsaNex.Model.Contract;
using AlsaNex.ViewModel.Tournament;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    public partial class LatestCatchView : ContentPage
    {
        private readonly LatestCatchViewModel _viewmodel;

        public LatestCatchView(LatestCatchViewModel viewModel)
        {
            _viewmodel = viewModel;
            _viewmodel.ClearReloadCache();
            BindingContext = _viewmodel;

            // The view model asks for the menu through MessagingCenter, so it never touches the
            // page directly. The subscription is tied to this page instance and its view model.
            MessagingCenter.Subscribe<LatestCatchViewModel, LatestItem>(this, "ShowLatestPopupMenu", async (sender, item) =>
            {
                await ShowPopupMenu(item);
            }, _viewmodel);

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            var currentTournamentId = _viewmodel.TournamentModel.Id;

            // The cached string is only a marker keyed by tournament id, and while it is present
            // the refresh is skipped. For example, appearing again two minutes after a refresh
            // reuses the list, and after three minutes it reloads.
            if (AppCache.Instance.Get<string>($"latestview_{currentTournamentId}") == null)
            {
                await _viewmodel.RefreshLatest();
                AppCache.Instance.Set<string>($"latestview_{currentTournamentId}", "value", DateTime.Now.AddMinutes(3));
            }

            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeLatestView);

            base.OnAppearing();
        }

        private async Task ShowPopupMenu(LatestItem item)
        {
            // A null destruction button makes the sheet show no Delete entry, so Delete can only
            // be chosen when the view model allows it.
            var btnDeleteText = _viewmodel.IsPossibleToDeleteCatch(item.Id) ? AppResources.Delete : null;
            var actions = new System.Collections.Generic.List<string>();

            actions.Add(AppResources.ShowDetails);
            if (_viewmodel.IsPossibleToEditCatch(item.Id))
            {
                actions.Add(AppResources.Edit);
            }

            // Approve is checked first, so at most one of Approve and Disqualify is offered.
            if (_viewmodel.IsPossibleToUnDisqualifyCatch(item.Id))
            {
                actions.Add(AppResources.ApproveCatch);
            }
            else if (_viewmodel.IsPossibleToDisqualifyCatch(item.Id))
            {
                actions.Add(AppResources.DisqualifyCatch);
            }

            // The sheet returns the text of the tapped button, which is matched against the same
            // resource strings; Cancel or dismissing matches nothing and does nothing.
            var action = await DisplayActionSheet("", AppResources.Cancel, btnDeleteText, actions.ToArray());

            if (action == AppResources.Edit)
            {
                Edit(item.Id);
            }
            else if (action == AppResources.Delete)
            {
                Delete(item.Id);
            }
            else if (action == AppResources.ShowDetails)
            {
                _viewmodel.ShowDetailPage(item);
            }
            else if (action == AppResources.DisqualifyCatch)
            {
                // The flag true disqualifies and false approves; either way the list is reloaded
                // so the change shows.
                await _viewmodel.DisqualifyCatch(item.CatchItem.Id, true);
                await _viewmodel.RefreshLatest();
            }
            else if (action == AppResources.ApproveCatch)
            {
                await _viewmodel.DisqualifyCatch(item.CatchItem.Id, false);
                await _viewmodel.RefreshLatest();
            }
        }

        public async void Delete(int catchId)
        {
            // Deletion needs confirmation, and cancelling returns before anything is sent.
            if (!await DisplayAlert(AppResources.Delete, AppResources.Confirm, AppResources.Ok, AppResources.Cancel))
            {
                return;
            }

            await _viewmodel.DeleteCatch(catchId);
            await _viewmodel.RefreshLatest();
        }

        public async void Edit(int catchId)
        {
            _viewmodel.EditCatch(catchId);
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            var tapped = args as TappedEventArgs;
            if (tapped != null)
            {
                var item = tapped.Parameter;
                if (item == null)
                {
                    // A null parameter resets the selection without opening the popup.
                    _viewmodel.SelectedImageUrl = String.Empty;
                    _viewmodel.SelectedImageIsLandscape = true;
                    return;
                }

                var parameters = item as Tuple<string, int?, int?>;
                // Landscape when the third tuple value is less than the second; if either is null
                // the lifted comparison is false, so the image counts as not landscape.
                _viewmodel.SelectedImageIsLandscape = parameters.Item3 < parameters.Item2;
                _viewmodel.SelectedImageUrl = parameters.Item1;
                imagePopop.Show(false);
            }
        }

        void OnPopupImageTapped(object sender, EventArgs e)
        {
            // Closes and hides the popup; Button_Clicked does the same.
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }
    }
}
