/*
 * Shows a weather forecast for the device's position. Init asks for a low-accuracy location and
 * fetches the forecast for it from the catch service; a missing location or any exception replaces
 * it with a no-result placeholder. The Forecast setter raises change notifications for each
 * derived display property, so the view refreshes them together.
 */
using System;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using Microcharts;
using SkiaSharp;
using ContractModel = AlsaNex.Model.Contract;
using AlsaNex.Common.Extensions;

namespace AlsaNex.ViewModel
{
    public class ForecastViewModel : BindableViewModel
    {
        private readonly ICatchService _catchService;
        private readonly ILocationHelper _locationHelper;

        private ContractModel.Forecast _forecast;


        public ForecastViewModel()
        {
            _catchService = new CatchService();
            _locationHelper = new LocationHelper();

            // _forecast is still null here, so a placeholder is always set; the derived getters
            // read Forecast without null checks.
            if (Forecast == null)
            {
                Forecast = new ContractModel.Forecast {HasResult = false  };
            }
        }

        public bool ShowForecast => Forecast.HasResult;

        /// <summary>
        /// A missing rating shows 50; otherwise the rating is cast to int and multiplied by ten, so
        /// a rating of 7 shows 70.
        /// </summary>
        public int Rating => Forecast?.ForecastRating == null ? 50 : (int)Forecast.ForecastRating.Value * 10;

        public string WeatherTemperature => Forecast.Temperatur.TemperatureToLocal();


        public string WindIcon => IconFontAwesome.Wind;
        public string WindText => Forecast.WindSpeedMps.WindToLocal(Forecast.WindDirectionDeg.WindDegreesToText());

        public string BarometerIcon => IconFontAwesome.Barometer;
        public string BarometerText => Forecast.Pressure.BarometerToLocal();

        /// <summary>
        /// Cloudiness above 80 shows cloud, below 20 shows sun, and anything else shows cloud with
        /// sun; rain above 0.1 replaces each of these with the rain icon. A null RainAmount makes
        /// every rain test false, so a cloudiness of 90 with no rain value shows plain cloud.
        /// </summary>
        public string WeatherIcon
        {
            get
            {
                var cloudyLimit = 80;
                var sunnyLimit = 20;

                if(Forecast.HasResult == false) return IconFontAwesome.CloudWithSun;


                if (Forecast.Cloudiness > cloudyLimit)

                    return Forecast.RainAmount > 0.1M ? IconFontAwesome.CloudSunRain : IconFontAwesome.Cloud;
  

                if (Forecast.Cloudiness < sunnyLimit)

                    return Forecast.RainAmount > 0.1M ? IconFontAwesome.CloudSunRain : IconFontAwesome.Sun;

                if (Forecast.RainAmount != null)
                    if (Forecast.RainAmount > 0.1M) return IconFontAwesome.CloudSunRain;

                return IconFontAwesome.CloudWithSun;
            }
        }

        public ContractModel.Forecast Forecast
        {
            get => _forecast;
            set
            {
                _forecast = value;
                OnPropertyChanged("Forecast");

                OnPropertyChanged("ShowForecast");
                OnPropertyChanged("Rating");

                OnPropertyChanged("WeatherIcon");
                OnPropertyChanged("WeatherTemperature");
                OnPropertyChanged("WindText");
                OnPropertyChanged("BarometerText");
                
            }
        }

        public async Task Init()
        {
            try
            {
                var loc = await _locationHelper.GetLocationAsync(Xamarin.Essentials.GeolocationAccuracy.Lowest);

                if(loc == null)
                {
                    Forecast = new ContractModel.Forecast { HasResult = false };
                    return;
                }

                Forecast = await _catchService.GetForecast(loc.Latitude, loc.Longitude);

            }
            catch(Exception e)
            {
                // Any failure, including a location error, falls back to the placeholder so the
                // view shows the no-result state.
                Forecast = new ContractModel.Forecast { HasResult = false };
            }
        }
    }
}
