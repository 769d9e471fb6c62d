/*
 * Shows a tournament's catches as map pins, with a slider that hides catches below a minimum
 * weight or length. On the first appearance with location permission granted,
 * ShowAllTournamentCatches loads the catches once into _allPositions, pins them and sets the
 * slider bounds on the view model; later slider moves only re-filter that cached list through
 * FilterPositions. Both methods apply the same visibility rule, showing other users' catches only
 * when the tournament has public positions, and both recenter on the last pin added. A button
 * centers the map on the device location, and a segment control switches between street and
 * satellite maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Tournament;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    public partial class MapView : ContentPage
    {
        private readonly MapViewModel _viewmodel;
        private readonly TournamentItem _tournamentItem;
        /// <summary>
        /// Never assigned, so it stays null and OnAppearing always takes the path
        /// that loads all catches.
        /// </summary>
        private readonly Catch _catchItem;
        private readonly ICatchService _catchService;
        private readonly ILocationHelper _locationHelper;


        /// <summary>
        /// Starts empty, so a slider change before loading just clears the pins.
        /// </summary>
        private IEnumerable<Catch> _allPositions = new List<Catch>();
        /// <summary>
        /// Cleared only after a load, so an appearance that stops at the permission alert retries
        /// the load next time, and the button handler is attached only once.
        /// </summary>
        private bool _firstLoad = true;

        public MapView(MapViewModel viewModel, TournamentItem tournamentItem)
        {
            Title = AppResources.Map;
            _tournamentItem = tournamentItem;
            _viewmodel = viewModel;
            _catchService = new CatchService();

            InitializeComponent();

            BindingContext = _viewmodel;

            SliderMap.ValueChanged += SliderMap_ValueChanged;

            _locationHelper = new LocationHelper();
        }



        private async Task ButtonShowMyLocation_Clicked(object sender, EventArgs e)
        {
            // Needs the AllowPosition setting; any error from the location lookup is swallowed,
            // and a null location leaves the map where it is.
            if (Settings.Default.AllowPosition)
            {
                try
                {
                    var location = await _locationHelper.GetLocationAsync(GeolocationAccuracy.Medium);

                    if (location != null)
                    {
                        MyMap.MoveToRegion(new MapSpan(new Position(location.Latitude, location.Longitude), 0.05, 0.05));
                    }
                }
                catch
                {
                }
            }
        }

        private void SliderMap_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The slider value is truncated toward zero, so 12.7 filters at 12.
            FilterPositions((int)e.NewValue);
        }



        protected override async void OnAppearing()
        {
            // Permission is requested only when missing and then checked again, because the
            // request result is not used; a refusal shows the alert and returns before loading or
            // tracking.
            var permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
            if (permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Location });
            }

            permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
            if (permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await DisplayAlert(AppResources.NeedLocationTitle, AppResources.NeedLocationText, AppResources.Ok);
                return;
            }

            MyMap.IsShowingUser = true;
            if (_firstLoad)
            {
                if (_catchItem != null)
                {
                    ShowCatch();
                }
                else
                {
                    await ShowAllTournamentCatches();
                }

                _firstLoad = false;

                // Attached inside the first-load block, so repeated appearances do not add
                // duplicate handlers.
                ButtonShowMyLocationMapView.Clicked += async (o, args) =>
                {
                    await ButtonShowMyLocation_Clicked(o, args);
                };
            }

            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeMapView);

            base.OnAppearing();
        }

        private void ShowCatch()
        {

            MyMap.Pins.Clear();

            if (!_tournamentItem.PublicPositions)
            {
                if (_catchItem.UserId != Settings.Default.CurrentUserId)
                {
                    return;
                }
            }

            if (_catchItem.Lat.HasValue && _catchItem.Long.HasValue)
            {
                var position = new Position(Convert.ToDouble(_catchItem.Lat), Convert.ToDouble(_catchItem.Long));
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = _catchItem.Usernickname ?? "",
                    Address = GetPinDescription(_catchItem, _tournamentItem)
                };

                // Zooms to a 0.02 degree span around the single catch before adding its pin.
                MyMap.MoveToRegion(new MapSpan(position, 0.02, 0.02));
                MyMap.Pins.Add(pin);
            }
        }

        private void FilterPositions(int minValue)
        {
            // Rebuilds every pin from the cached list without calling the service again.
            MyMap.Pins.Clear();


            foreach (var catchItem in _allPositions)
            {
                if (!_tournamentItem.PublicPositions)
                {
                    if (catchItem.UserId != Settings.Default.CurrentUserId)
                    {
                        continue;
                    }
                }

                if (catchItem.Lat.HasValue && catchItem.Long.HasValue)
                {
                    // Only MaxWeight filters on Weight; every other type, including the
                    // total-weight ones, filters on Length. A null value makes the lifted
                    // comparison false, so catches without a value are never filtered out.
                    if (_tournamentItem.TournamentType == TournamentType.MaxWeight)
                    {
                        if (catchItem.Weight < minValue)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (catchItem.Length < minValue)
                        {
                            continue;
                        }
                    }

                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Position = new Position (Convert.ToDouble(catchItem.Lat), Convert.ToDouble(catchItem.Long)),
                        Label = catchItem.Usernickname ?? "",
                        Address = GetPinDescription(catchItem, _tournamentItem)
                    };


                    MyMap.Pins.Add(pin);
                }
            }

            // Centers at a 0.05 degree span on the last pin added, which follows the service's
            // order; with no pins the region is unchanged.
            if (MyMap.Pins.Any())
            {
                MyMap.MoveToRegion(new MapSpan(MyMap.Pins.Last().Position, 0.05, 0.05));
            }
        }

        public async Task ShowAllTournamentCatches()
        {
            // Passes 500 to the catch service, and the result replaces the cache used by
            // FilterPositions.
            _allPositions = await _catchService.GetLatestAsync(_tournamentItem.Id, 500);

            // Starting at the opposite extremes makes the first real value become both min and
            // max; if no value is found they stay there and map to 0 below.
            var min = Int32.MaxValue;
            var max = Int32.MinValue;


            MyMap.Pins.Clear();

            foreach (var catchItem in _allPositions)
            {
                if (!_tournamentItem.PublicPositions)
                {
                    if (catchItem.UserId != Settings.Default.CurrentUserId)
                    {
                        continue;
                    }

                }

                if (catchItem.Lat.HasValue && catchItem.Long.HasValue)
                {
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Position = new Position (Convert.ToDouble(catchItem.Lat), Convert.ToDouble(catchItem.Long)),
                        Label = catchItem.Usernickname ?? "",
                        Address = GetPinDescription(catchItem, _tournamentItem)
                    };

                    // Bounds come only from catches that are visible and have coordinates, using
                    // Weight for MaxWeight and Length otherwise; null values are skipped for the
                    // bounds but still pinned.
                    if (_tournamentItem.TournamentType == TournamentType.MaxWeight)
                    {
                        if (catchItem.Weight.HasValue && catchItem.Weight.Value < min)
                        {
                            min = catchItem.Weight.Value;
                        }

                        if (catchItem.Weight.HasValue && catchItem.Weight.Value > max)
                        {
                            max = catchItem.Weight.Value;
                        }
                    }
                    else
                    {
                        if (catchItem.Length.HasValue && catchItem.Length.Value < min)
                        {
                            min = catchItem.Length.Value;
                        }

                        if (catchItem.Length.HasValue && catchItem.Length.Value > max)
                        {
                            max = catchItem.Length.Value;
                        }
                    }

                    // This runs inside the loop, so the first counted catch makes min equal max
                    // and resets min to 0, after which min only changes for a value below 0. For
                    // example lengths 40, 55, 70 give min 0 and max 70, and a single length 50
                    // gives 0 to 50.
                    if (min == max)
                    {
                        min = 0;
                    }

                    // The bounds are pushed to the view model on every pinned catch, so they track
                    // the running values; with no values found both become 0.
                    _viewmodel.SliderMax = max == Int32.MinValue ? 0 : max;
                    _viewmodel.SliderMin = min == Int32.MaxValue ? 0 : min;
                    MyMap.Pins.Add(pin);
                }
            }


            if (MyMap.Pins.Any())
            {
                MyMap.MoveToRegion(new MapSpan(MyMap.Pins.Last().Position, 0.05, 0.05));
            }
        }





        /// <summary>
        /// Same text rules as the detail page: fish name, then length via ToInch and WithLengthUnit
        /// or weight via WeightToLocal depending on tournament type, then bait, joined by " | "
        /// with null or empty parts dropped; unlisted types give an empty string.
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
                default:
                    return string.Empty;

            }
        }

        private void Segment_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            // Index 0 is street and 1 is satellite; any other index keeps the current type.
            switch (e.Index)
            {
                case 0:
                    MyMap.MapType = MapType.Street;
                    break;
                case 1:
                    MyMap.MapType = MapType.Satellite;
                    break;
                default:
                    break;
            }
        }
    }
}
