/*
 * Shows one tournament catch on a map, with the view model built from the same tournament and
 * catch entry. On each appearance the page tracks the view, rebuilds the single pin in ShowMap and
 * then zooms to it, so the zoom has to follow the awaited ShowMap. The pin stays hidden when the
 * tournament keeps positions private and the catch is not the current user's.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{

    public partial class CatchDetailView : ContentPage
    {
        private readonly CatchDetailViewModel _viewModel;
        private readonly TournamentItem _tournamentItem;
        private readonly LatestItem _latestItem;

        public CatchDetailView()
        {
        }

        public CatchDetailView(TournamentItem tournamentItem, LatestItem latestItem)
        {
            _latestItem = latestItem;
            _tournamentItem = tournamentItem;
            _viewModel = new CatchDetailViewModel(tournamentItem, latestItem);

            InitializeComponent();

            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeDetailCatchView);
            await ShowMap();

            // Center map on pin
            var mapPin = MyMap.Pins.FirstOrDefault();
            if (mapPin != null)
            {
                // A span of 0.02 degrees of latitude and longitude around the pin; with no pin
                // (hidden, or no coordinates) the map keeps its current region.
                MyMap.MoveToRegion(new MapSpan(mapPin.Position, 0.02, 0.02));
            }

            base.OnAppearing();
        }

        private async Task ShowMap()
        {
            // Clearing first keeps a repeated appearance from stacking a second pin for the same
            // catch.
            MyMap.Pins.Clear();

            // For private positions the early return leaves the map empty for other users'
            // catches, while public tournaments show every catch that has coordinates.
            if (!_tournamentItem.PublicPositions)
            {
                if (_latestItem.CatchItem.UserId != Settings.Default.CurrentUserId)
                {
                    return;
                }
            }

            // A catch is pinned only when both Lat and Long have a value.
            if (_latestItem.CatchItem.Lat.HasValue && _latestItem.CatchItem.Long.HasValue)
            {
                var position = new Position(Convert.ToDouble(_latestItem.CatchItem.Lat), Convert.ToDouble(_latestItem.CatchItem.Long));
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = _latestItem.CatchItem.Usernickname ?? "",
                    Address = GetPinDescription(_latestItem.CatchItem, _tournamentItem)
                };

                // The permission is only checked, never requested here, so the user's own location
                // dot appears just when it was granted earlier.
                var locationPermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (locationPermission == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    MyMap.IsShowingUser = true;
                }

                MyMap.Pins.Add(pin);
            }
        }

        /// <summary>
        /// Builds the pin text from the fish name, a length or weight figure chosen by tournament
        /// type, and the bait, joined by " | " with null or empty parts dropped; for example the
        /// parts "A", "", "B" give "A | B". Length types format Length through ToInch and
        /// WithLengthUnit, None and the weight types use WeightToLocal, and any other type falls
        /// through to an empty string.
        /// </summary>
        private string GetPinDescription(Catch catchItem, TournamentItem tournamentItem)
        {
            switch (tournamentItem.TournamentType)
            {
                case TournamentType.MaxLength:
                case TournamentType.TotalLengthTop3:
                case TournamentType.TotalLengthTop2:
                case TournamentType.TotalLengthTop4:
                case TournamentType.TotalLengthTop5:
                case TournamentType.TotalLengthTop6:
                case TournamentType.TotalLengthTop7:
                case TournamentType.TotalLengthTop8:
                    string[] resultsLength = { catchItem.Fishtype.ToLocalFishname(), catchItem.Length.ToInch().ToString().WithLengthUnit(), catchItem.Bait };
                    return string.Join(" | ", resultsLength.Where(str => !String.IsNullOrEmpty(str)));
                case TournamentType.None:
                case TournamentType.MaxWeight:
                case TournamentType.TotalWeightTop3:
                case TournamentType.TotalWeightTop2:
                case TournamentType.TotalWeightTop4:
                case TournamentType.TotalWeightTop5:
                case TournamentType.TotalWeightTop6:
                case TournamentType.TotalWeightTop7:
                case TournamentType.TotalWeightTop8:
                    string[] result = { catchItem.Fishtype.ToLocalFishname(), catchItem.Weight.WeightToLocal(), catchItem.Bait };
                    return string.Join(" | ", result.Where(str => !String.IsNullOrEmpty(str)));

            }

            return string.Empty;
        }
    }
}
