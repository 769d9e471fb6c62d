/*
 * Holds a sequence of catches and a two-segment map-type list, standard then satellite, built once
 * with translated labels for data binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AlsaNex.Model.Contract;
using AlsaNex.ViewModel.Base;
using Syncfusion.XForms.Buttons;

namespace AlsaNex.ViewModel.Tournament
{
    /// <summary>
    /// View model for the personal log map: the user's logged catches and the map type selector.
    /// </summary>
    public class PersonalLogMapViewModel : BindableViewModel
    {
        public PersonalLogMapViewModel(IEnumerable<CatchTournament> catches)
        {
            // The sequence is kept as passed, not copied, so a lazy query runs again each time
            // Catches is enumerated.
            Catches = catches;

            // Labels are looked up once here, so a later language change does not relabel these
            // segments.
            MapAlternatives = new ObservableCollection<SfSegmentItem>
            {
                new SfSegmentItem {Text = Common.Language.PlatformCulture.GetTranslation("MapStandard")},
                new SfSegmentItem {Text = Common.Language.PlatformCulture.GetTranslation("MapSatellite")}
            };
        }

        public IEnumerable<CatchTournament> Catches { get; }

        public ObservableCollection<SfSegmentItem> MapAlternatives { get; set; }
    }
}
