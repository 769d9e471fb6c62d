/*
 * Builds Microcharts charts of per-catcher statistics for one tournament. The constructor gives
 * each chart an empty entry list so bindings have something to draw before data arrives.
 * OnAppearingAsync fetches the stats from the catch service and replaces the count and average
 * charts with new ones built from them. Whether a headline or average uses weight or length
 * follows the tournament type. Each catcher's colour is taken by position from a fixed palette,
 * and later positions get random colours.
 */
using AlsaNex.Common.Extensions;
using AlsaNex.Model;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using Microcharts;
using SkiaSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlsaNex.ViewModel.Tournament
{
    public class StatsViewModel : TournamentBaseViewModel
    {
        private readonly ICatchService _catchService;
        private readonly TournamentItem _tournamentModel;
        private DonutChart _fishCountChart;
        private BarChart _averageFishWeightChart;
        private BarChart _allfishChart;

        public StatsViewModel(TournamentItem tournamentModel, ICatchService catchService) : base(tournamentModel)
        {
            _tournamentModel = tournamentModel;
            _catchService = catchService;

            FishCountChart = new DonutChart
            {
                Entries = new List<ChartEntry>()
            };

            FishAverageWeightChart = new BarChart
            {
                Entries = new List<ChartEntry>()
            };

            FishAllChart = new BarChart
            {
                Entries = new List<ChartEntry>()
            };
        }

        /// <summary>
        /// Both headlines switch on the same IsRequireWeight test used when building the average
        /// entries.
        /// </summary>
        public string AllHeadline => _tournamentModel.TournamentType.IsRequireWeight() ? Localization.AppResources.Weight : Localization.AppResources.Length;
        public string AverageHeadline => _tournamentModel.TournamentType.IsRequireWeight() ? Localization.AppResources.AverageWeight : Localization.AppResources.AverageLength;
        public string FishcountHeadling => Localization.AppResources.Count;

        public BarChart FishAllChart
        {
            get => _allfishChart;
            set
            {
                _allfishChart = value;
                OnPropertyChanged(nameof(FishAllChart));
            }
        }
        
        public DonutChart FishCountChart
        {
            get => _fishCountChart;
            set
            {
                _fishCountChart = value;
                OnPropertyChanged(nameof(FishCountChart));
            }
        }

        public BarChart FishAverageWeightChart
        {
            get => _averageFishWeightChart;
            set
            {
                _averageFishWeightChart = value;
                OnPropertyChanged(nameof(FishAverageWeightChart));
            }
        }

        public async Task OnAppearingAsync()
        {
            await CreatePerUserChart();
        }

        private async Task CreatePerUserChart()
        {
            var catchStats = await _catchService.GetStatsFishcount(_tournamentModel.Id);

            List<ChartEntry> countEntries = new List<ChartEntry>();
            List<ChartEntry> averageEntries = new List<ChartEntry>();
            int index = 0;
                
            foreach (var stat in catchStats)
            {
                // The label uses first name plus last-name initial, e.g. "Anna S"; an empty or
                // missing Lastname leaves the first name alone.
                ChartEntry countEntry = new ChartEntry(stat.FishCount)
                {
                    Color = GetRandomColour(index),
                    Label = (stat.Catcher.Firstname + " " + (stat.Catcher.Lastname + " ").Substring(0, 1).ToUpper()).TrimEnd(),
                    ValueLabel = stat.FishCount.ToString()
                };
                // Weight tournaments chart AvgWeight with the same short label as the count chart.
                // Length tournaments chart AvgLength labelled with Catcher.Name, or an empty
                // string when that is null.
                if (_tournamentModel.TournamentType.IsRequireWeight()) // weight
                {
                    var averageEntry = new ChartEntry(stat.AvgWeight)
                    {
                        Color = GetRandomColour(index),
                        Label =    (stat.Catcher.Firstname + " " + (stat.Catcher.Lastname + " ").Substring(0, 1).ToUpper()).TrimEnd(),
                        ValueLabel = ((int?)stat.AvgWeight).WeightToLocal() ?? ""
                    };
                    averageEntries.Add(averageEntry);
                }
                else // Length 
                {
                    var averageEntry = new ChartEntry(stat.AvgLength)
                    {
                        Color = GetRandomColour(index),
                        Label = stat.Catcher.Name ?? "",
                        ValueLabel = ((int?)stat.AvgLength).LengthToLocal() ?? ""
                    };

                    averageEntries.Add(averageEntry);
                }

                countEntries.Add(countEntry);
                index++;
            }

            // Assigning new chart objects through the setters raises change notification, so the
            // view redraws the charts.
            FishCountChart = new DonutChart
            {
                Entries = countEntries,
                LabelTextSize = 20
            };

            FishAverageWeightChart = new BarChart
            {
                Entries = averageEntries,
                LabelTextSize = 20
            };
        }

        /// <summary>
        /// Shared by all instances, so repeated calls draw different values.
        /// </summary>
        static readonly System.Random Rand = new System.Random( );

        private SKColor GetRandomColour(int index)
        {
            // With eight palette entries, indices 0 to 6 use the palette, and index 7 onward gets
            // a random colour with each channel 0–249. The count and average entries call this
            // separately, so at those indices they get different random colours.
            if (index < ColorList.Count - 1)
                return ColorList[index];
            return new SKColor((byte)Rand.Next(250), (byte)(Rand.Next(250)), (byte)(Rand.Next(250)));

        }

        /// <summary>
        /// A new list is built and each colour parsed again on every read.
        /// </summary>
        List<SKColor> ColorList
        {
            get
            {
                return new List<SKColor>
                    {
                    SKColor.Parse("#adc1ea"),
                    SKColor.Parse("#dfeaad"),
                    SKColor.Parse("#addfea"),
                    SKColor.Parse("#d0bfb4"),
                    SKColor.Parse("#eaaddf"),
                    SKColor.Parse("#fbb17b"),
                    SKColor.Parse("#9ce7d2"),
                    SKColor.Parse("#525c6e")
                };
            }
        }

        private SKColor GetStandardColor()
        {
            //Accent Primary: #F9004B
            return SKColor.Parse("#F9004B");
        }
    }
}
