/*
 * Shows a map page that puts a pin on each catch from the view model that has coordinates, and can
 * centre the map on the device's position. Each time the page appears it first asks for location
 * permission. If permission is refused it shows an alert and stops, so the user marker, button
 * handler and pins are not set up. The button handler is attached once, and pins are rebuilt from
 * the view model's catches on each appearance. A segment control switches between street and
 * satellite maps.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.CustomControls;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.ViewModel.Tournament;
using Plugin.Permissions.Abstractions;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Location = Xamarin.Essentials.Location;

namespace AlsaNex.View.PersonalLog
{
    public partial class PersonalLogMapView : Xamarin.Forms.ContentPage
    {
        private readonly PersonalLogMapViewModel _viewmodel;
        private readonly ILocationHelper _locationHelper;
        /// <summary>
        /// Guards the one-time subscription of the button's Clicked handler, so later appearances
        /// don't subscribe again and move the map once per extra subscription.
        /// </summary>
        private bool _firstLoad = true;

        public PersonalLogMapView(PersonalLogMapViewModel viewModel)
        {
            _locationHelper = new LocationHelper();
            Title = AppResources.Map;
            _viewmodel = viewModel;
            InitializeComponent();
            BindingContext = _viewmodel;
        }

        private async System.Threading.Tasks.Task ButtonShowMyLocation_Clicked(object sender, EventArgs e)
        {
            // Does nothing unless the user setting allows position. A failed lookup is only
            // written to the console and leaves the map where it is, as does a null location.
            if (Settings.Default.AllowPosition)
            {
                try
                {
                    Location location = await _locationHelper.GetLocationAsync(Xamarin.Essentials.GeolocationAccuracy.Medium);

                    if (location != null)
                    {
                        // Spans 0.05 degrees of latitude and longitude around the device, the same
                        // zoom that ShowCatches uses for the last pin.
                        MyMap.MoveToRegion(
                            new MapSpan(
                                    new Position(
                                        location.Latitude,
                                        location.Longitude
                                        ),
                                    0.05,
                                    0.05
                                )
                            );
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        protected override async void OnAppearing()
        {
            if (!await PermissionHelper.RequestPermissions(
                new List<Permission>
                {
                    Permission.Location
                }))
            {
                await DisplayAlert(
                    AppResources.NeedLocationTitle,
                    AppResources.NeedLocationText,
                    AppResources.Ok
                );

                return;
            }

            MyMap.IsShowingUser = true;

            if (_firstLoad)
            {
                _firstLoad = false;

                // The lambda awaits the task-returning handler, so its awaited work runs inside
                // the event.
                ButtonShowMyLocation.Clicked += async (o, args) => await ButtonShowMyLocation_Clicked(o, args);
            }

            // A null or empty Catches collection skips ShowCatches, so any pins from an earlier
            // appearance stay on the map.
            if (_viewmodel.Catches?.Any() == true)
            {
                ShowCatches();
            }
            
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypePersonalLogMapView);

            base.OnAppearing();
        }

        private void Segment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only indexes 0 and 1 are handled; any other index leaves the map type unchanged.
            switch (e.Index)
            {
                case 0:
                    MyMap.MapType = MapType.Street;
                    break;
                case 1:
                    MyMap.MapType = MapType.Satellite;
                    break;
            }
        }

        public void ShowCatches()
        {
            IEnumerable<Catch> catches = _viewmodel.Catches.Select(ct => ct.Catch);

            // Clearing first keeps repeated calls from OnAppearing from stacking duplicate pins.
            MyMap.Pins.Clear();

            foreach (Catch catchItem in catches)
            {
                // Catches without both Lat and Long get no pin.
                if (catchItem.Lat == null || catchItem.Long == null)
                {
                    continue;
                }

                // The label falls back to an empty string when the nickname is null.
                Pin pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(Convert.ToDouble(catchItem.Lat), Convert.ToDouble(catchItem.Long)),
                    Label = catchItem.Usernickname ?? "",
                    Address = GetPinDescription(catchItem)
                };
                MyMap.Pins.Add(pin);
            }

            // Centres on the last pin added, which is the last catch with a position, in the order
            // the view model gives.
            if (MyMap.Pins.Any())
            {
                MyMap.MoveToRegion(
                    new MapSpan(MyMap.Pins.Last().Position, 0.05, 0.05)
                );
            }
        }

        private string GetPinDescription(Catch catchItem)
        {
            string[] pinDescriptionStrings =
            {
                catchItem.Fishtype.ToLocalFishname(),
                catchItem.Weight.WeightToLocal(),
                catchItem.Bait
            };

            // Joins only the non-empty parts with " | ". For example, a catch with a fish name and
            // bait but empty weight text gives "name | bait", with no blank slot between them.
            return string.Join(
                " | ",
                pinDescriptionStrings.Where(
                    str => !string.IsNullOrEmpty(str)
                )
            );
        }
    }
}
