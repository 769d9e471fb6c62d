/*
 * Holds the map tab's bindable state for one tournament: the two translated choices of a map-style
 * segment control, a filter slider whose minimum and maximum are range-checked, and the ad
 * settings. The slider label formats its current value as a weight for MaxWeight tournaments and
 * as a length otherwise.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using AlsaNex.Common;
using AlsaNex.Common.Language;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using Syncfusion.XForms.Buttons;
using AlsaNex.Common.Extensions;

namespace AlsaNex.ViewModel.Tournament
{
    public class MapViewModel : TournamentBaseViewModel
    {
        private readonly TournamentItem _tournamentModel;
        private readonly ICatchService _catchService;

        public MapViewModel(TournamentItem tournamentModel, ICatchService catchService) : base(tournamentModel)
        {
            _tournamentModel = tournamentModel;
            _catchService = catchService;

            InitSegmentControl();
        }

        /// <summary>
        /// Builds the segment items in display order, standard first and satellite second, with
        /// text from PlatformCulture translations.
        /// </summary>
        void InitSegmentControl()
        {
            MapAlternatives = new ObservableCollection<SfSegmentItem>
                    {
                        new SfSegmentItem {Text = Common.Language.PlatformCulture.GetTranslation("MapStandard")},
                        new SfSegmentItem {Text = Common.Language.PlatformCulture.GetTranslation("MapSatellite")}
                };
        }

        public ObservableCollection<SfSegmentItem> MapAlternatives { get; set; }


        public string SliderText
        {
            get
            {
                if (_tournamentModel.TournamentType == TournamentType.MaxWeight)
                {
                    // The int? cast suits the nullable formatters, so a MaxWeight tournament shows
                    // the filter text followed by WeightToLocal of the value.
                    return AppResources.MapFilterText + " " + ((int?)SliderCurrentValue).WeightToLocal();
                }

                return AppResources.MapFilterText + " " + ((int?)SliderCurrentValue).LengthToLocal();
            }
        }

        private int _sliderCurrentValue;
        public int SliderCurrentValue
        {
            get => _sliderCurrentValue;
            set
            {
                _sliderCurrentValue = value;
                // SliderText is derived from this value, so it is announced as well.
                OnPropertyChanged("SliderCurrentValue");
                OnPropertyChanged("SliderText");
            }
        }

        int _sliderMin;
        public int SliderMin
        {
            get => _sliderMin;
            set
            {
                // Values below 0 or above the current SliderMax are dropped without notice: with
                // the default maximum of 20000, setting 25000 is ignored unless SliderMax is
                // raised first.
                if (value > _sliderMax || value < 0)
                {
                    return;
                }

                _sliderMin = value;
                OnPropertyChanged("SliderMin");
            }
        }

        int _sliderMax = 20000;
        public int SliderMax
        {
            get => _sliderMax;
            set
            {
                // Accepts 0 through 200000 inclusive; anything else keeps the old maximum.
                if (value < 0 || value > 200000)
                {
                    return;
                }

                _sliderMax = value;
                OnPropertyChanged("SliderMax");
            }
        }

        public bool ShowAd => Settings.Default.ShowAds;

        private string _adUnitId;
        public string AdId
        {
            get
            {
                // Chooses the ad unit id by platform; other platforms get an empty string.
                if (Device.OS == TargetPlatform.iOS)
                {
                    return "<ADMOB_IOS_MAP_AD_UNIT_ID>";
                }

                if (Device.OS == TargetPlatform.Android)
                {
                    return "<ADMOB_ANDROID_MAP_AD_UNIT_ID>";
                }

                return string.Empty;
            }
            set => _adUnitId = value;
        }
    }
}
