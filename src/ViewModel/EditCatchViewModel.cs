/*
 * View model for editing one stored catch. It loads fish types and the user's tournaments from a
 * CatchService, fills the form from the catch, checks each field in its setter, and sends the
 * edited values back. Both populate methods fill AvailableFishtypes. LoadExistingCatch picks the
 * catch's fish type from that list, so one of them has to run first. Settings.Default is shared
 * state: choosing a fish type or tournament stores its id there, and the populate methods read
 * those ids back to restore the choice. UpdateCatchCommand runs Update, which calls UpdateCatch,
 * reloads the catch after a successful save and shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Extensions;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.UserControls.Photo;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// Each settable property raises OnPropertyChanged for itself. ShowIndicator and IsBusy are
    /// inherited members that every load and save sets at its start and clears at its end.
    /// </summary>
    public class EditCatchViewModel : BindableViewModel
    {
        /// <summary>
        /// Id of the catch that LoadExistingCatch reads and UpdateCatch writes.
        /// </summary>
        private readonly int _catchId;
        private readonly ICatchService _catchService;

        /// <summary>
        /// Marker entry with Id -1 meaning "don't connect". It is added to AvailableTournaments as
        /// a choice, and UpdateCatch sends a null tournament id when it is selected.
        /// </summary>
        private readonly Model.Contract.Tournament _emptyTournament;
        private AddPhotoControlViewModel _addPhotoControlViewModel;
        private string _registerErrorText;
        private string _lengthError;
        private string _weightError;
        private string _bait;
        private string _note;
        private string _weight;
        private string _weightLbs;
        private string _weightOz;
        private string _length;
        private FishType _selectedFishtype;
        private Model.Contract.Tournament _selectedTournament;
        private bool _errorTextVisible;
        /// <summary>
        /// FilterStoredBaits replaces this list rather than changing it, and StoredBaits returns
        /// whichever list is current.
        /// </summary>
        private List<string> _filteredStoredBaits = new List<string>();
        private bool _showBaitAutoComplete;
        private ICommand _updateCatchCommand;

        public EditCatchViewModel(AddPhotoControlViewModel addPhotoUserControlViewModel, int catchId, bool isLoadedFromPersonalLog)
        {
            _catchId = catchId;
            IsLoadedFromPersonalLog = isLoadedFromPersonalLog;
            _catchService = new CatchService();
            AvailableFishtypes = new System.Collections.ObjectModel.ObservableCollection<FishType>();
            AvailableTournaments = new System.Collections.ObjectModel.ObservableCollection<Model.Contract.Tournament>();
            AllTournaments = new List<Model.Contract.Tournament>();
            AddPhotoViewModel = addPhotoUserControlViewModel;

            // Every "no tournament" test in this class compares against this -1 id, including the
            // id stored in settings when this entry is selected.
            _emptyTournament = new Model.Contract.Tournament { Name = AppResources.DontConnect, Id = -1 };
        }

        public AddPhotoControlViewModel AddPhotoViewModel
        {
            get => _addPhotoControlViewModel;
            set
            {
                _addPhotoControlViewModel = value;
                OnPropertyChanged(nameof(AddPhotoViewModel));
            }
        }

        public bool IsLoadedFromPersonalLog { get; }

        /// <summary>
        /// Exactly one of the two weight inputs is shown, depending on the unit setting. Neither
        /// property raises a change notification of its own.
        /// </summary>
        public bool ShowImperialWeight => UseImperialUnits;

        public bool ShowSIWeight => !UseImperialUnits;

        public string WeightTextGram => AppResources.RegEnterWeight + " g";

        public string WeightTextLbs => AppResources.RegEnterWeight + " lbs";

        public string WeightTextOz => AppResources.RegEnterWeight + " oz";

        public string LengthText => AppResources.RegEnterLength.WithLengthUnitDesc();

        /// <summary>
        /// An unset unit setting counts as metric.
        /// </summary>
        public bool UseImperialUnits => Settings.Default.UseImperialUnits ?? false;

        public List<Model.Contract.Tournament> AllTournaments { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<FishType> AvailableFishtypes { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<Model.Contract.Tournament> AvailableTournaments
        {
            get;
            set;
        }

        public string RegisterErrorText
        {
            get => _registerErrorText;
            set
            {
                _registerErrorText = value;
                OnPropertyChanged(nameof(RegisterErrorText));
            }
        }

        public string LengthError
        {
            get => _lengthError;
            set
            {
                _lengthError = value;
                OnPropertyChanged(nameof(LengthError));
                OnPropertyChanged(nameof(HasLengthError));
            }
        }

        /// <summary>
        /// The LengthError setter raises the notification for this derived flag.
        /// </summary>
        public bool HasLengthError => !string.IsNullOrEmpty(LengthError);

        public string WeightError
        {
            get => _weightError;
            set
            {
                _weightError = value;
                OnPropertyChanged(nameof(WeightError));
                OnPropertyChanged(nameof(HasWeightError));
            }
        }

        public bool HasWeightError => !string.IsNullOrEmpty(WeightError);

        public string Bait
        {
            // A null bait reads as an empty string, so bindings and UpdateCatch never see null.
            get
            {
                if (_bait == null)
                {
                    return string.Empty;
                }

                return _bait;
            }

            set
            {
                // Text of 40 characters or more is refused and the old value is kept. The
                // notification is still raised, so a bound entry reads the old value back: a
                // 45-character paste reverts. Null is accepted and later reads as empty.
                if (value == null || value.Length < 40)
                {
                    _bait = value;
                }

                OnPropertyChanged(nameof(Bait));
            }
        }

        public string Note
        {
            get => _note;
            set
            {
                // Unlike Bait, null is refused here, so setting Note to null keeps the previous
                // note. Text of 40 characters or more is refused too, and the notification still
                // restores the shown value.
                if (value != null && value.Length < 40)
                {
                    _note = value;
                }

                OnPropertyChanged(nameof(Note));
            }
        }

        public string Weight
        {
            get => _weight;
            set
            {
                // When the value is empty, TryParse fails and leaves grams at 0, so the range check
                // passes and an empty value clears the field. Negative numbers parse and also
                // pass, because only the upper bound is checked.
                if (int.TryParse(value, out var grams) || string.IsNullOrEmpty(value))
                {
                    // Only values below 1000000 are kept: "999999" is accepted, while "1000000" is
                    // refused and the field shows its previous text. Text that is not an integer,
                    // such as "12a", fails the outer test and is refused as well.
                    if (grams < 1000000)
                    {
                        _weight = value;
                    }
                }

                OnPropertyChanged(nameof(Weight));
            }
        }

        public string WeightLbs
        {
            get => _weightLbs;
            set
            {
                // Same pattern as Weight, with pounds kept only below 1000.
                if (int.TryParse(value, out var pounds) || string.IsNullOrEmpty(value))
                {
                    if (pounds < 1000)
                    {
                        _weightLbs = value;
                    }
                }

                OnPropertyChanged(nameof(WeightLbs));
            }
        }

        public string WeightOz
        {
            get => _weightOz;
            set
            {
                // Ounces are kept only below 16: "15" is accepted and "16" is refused. An empty
                // value clears the field.
                if (int.TryParse(value, out var ounces) || string.IsNullOrEmpty(value))
                {
                    if (ounces < 16)
                    {
                        _weightOz = value;
                    }
                }

                OnPropertyChanged(nameof(WeightOz));
            }
        }

        public string Length
        {
            get => _length;
            set
            {
                // Any integer or an empty value is kept, with no range limit. Other text is
                // refused and the old length stays.
                if (int.TryParse(value, out _) || string.IsNullOrEmpty(value))
                {
                    _length = value;
                }

                OnPropertyChanged(nameof(Length));
            }
        }

        /// <summary>
        /// Rebuilds the fish type list in name order and restores the last chosen type from
        /// settings. Tournaments change only through the SelectedFishtype setter.
        /// </summary>
        public async Task LoadAvailableFishtypes()
        {
            ShowIndicator = true;
            IsBusy = true;
            AvailableFishtypes.Clear();
            // Names are localised before sorting, so the order follows the display language.
            var fishtypes = (await _catchService.GetAvailableFishTypesAsync()).Select(f => new FishType { Name = f.ToLocalFishname(), Id = f.Id }).OrderBy(f => f.Name).ToList();

            // The busy indicator is cleared before the list is filled.
            IsBusy = false;
            ShowIndicator = false;
            foreach (var item in fishtypes)
            {
                AvailableFishtypes.Add(item);
            }

            if (Settings.Default.LatestSelectedFishtype.HasValue)
            {
                // SingleOrDefault gives null when the stored id is not in the list, which leaves
                // no fish type selected.
                SelectedFishtype = AvailableFishtypes.SingleOrDefault(f => f.Id == Settings.Default.LatestSelectedFishtype);
            }
            else
            {
                SelectedFishtype = AvailableFishtypes.FirstOrDefault();
            }
        }

        public FishType SelectedFishtype
        {
            get => _selectedFishtype;
            set
            {
                // Every value is selected, but only ids below 999 are stored as the latest choice.
                _selectedFishtype = value;

                if (value != null)
                {
                    if (value.Id < 999)
                    {
                        Settings.Default.LatestSelectedFishtype = value.Id;
                    }
                }

                // This runs on every assignment, null included, so changing the fish type also
                // resets the tournament choice.
                FilterTournaments();
                OnPropertyChanged(nameof(SelectedFishtype));
            }
        }

        /// <summary>
        /// Rebuilds AvailableTournaments for the current fish type. With a fish type, the list
        /// holds that type's open tournaments followed by the empty entry; without one, it holds
        /// all tournaments and no empty entry. It does nothing while the list is empty, so it has
        /// no effect until PopulateTouramentsAndFishtypes has added at least the empty entry.
        /// </summary>
        private void FilterTournaments()
        {
            if (!AvailableTournaments.Any())
            {
                return;
            }

            // The SelectedTournament setter skips settings for null, so clearing it here keeps the
            // stored latest tournament for the restore step below.
            SelectedTournament = null;
            AvailableTournaments.Clear();

            if (SelectedFishtype != null)
            {
                var selectableTournaments = AllTournaments.Where(t => t.TournamentFishType.Id == SelectedFishtype.Id && t.IsClosed == false).ToList();
                foreach (var tournament in selectableTournaments)
                {
                    AvailableTournaments.Add(tournament);
                }

                AvailableTournaments.Add(_emptyTournament);
            }
            else
            {
                foreach (var tournament in AllTournaments)
                {
                    AvailableTournaments.Add(tournament);
                }
            }

            // A count of one after a fish type filter means only the empty entry is left. For
            // example, a fish type with no open tournaments gives [empty], and empty is selected.
            if (AvailableTournaments.Count == 1)
            {
                SelectedTournament = _emptyTournament;
            }
            else if (Settings.Default.LatestSelectedTournament.HasValue)
            {
                // A stored -1 matches the empty entry. A stored id that is not among this fish
                // type's tournaments falls back to empty.
                var latestTournament = AvailableTournaments.FirstOrDefault(t => t.Id == Settings.Default.LatestSelectedTournament);
                if (latestTournament != null)
                {
                    SelectedTournament = latestTournament;
                }
                else
                {
                    SelectedTournament = _emptyTournament;
                }
            }
            else
            {
                SelectedTournament = _emptyTournament;
            }
        }

        public Model.Contract.Tournament SelectedTournament
        {
            get => _selectedTournament;
            set
            {
                // Any non-null choice, the empty entry's -1 included, becomes the stored latest
                // tournament. Null leaves the stored id as it was.
                _selectedTournament = value;

                if (value != null)
                {
                    Settings.Default.LatestSelectedTournament = value.Id;
                }

                OnPropertyChanged(nameof(SelectedTournament));
            }
        }

        public bool ErrorTextVisible
        {
            get => _errorTextVisible;
            set
            {
                _errorTextVisible = value;
                OnPropertyChanged(nameof(ErrorTextVisible));
            }
        }

        private void ShowOrHideError(string message)
        {
            // Null or empty hides the error line and clears its text. Any other message shows it.
            if (string.IsNullOrEmpty(message))
            {
                ErrorTextVisible = false;
                RegisterErrorText = string.Empty;
                return;
            }

            ErrorTextVisible = true;
            RegisterErrorText = message;
        }

        public List<string> StoredBaits => _filteredStoredBaits;

        public void FilterStoredBaits(string input)
        {
            // Input shorter than three characters hides the suggestions but keeps the previous
            // list.
            if (input.Length < 3)
            {
                ShowBaitAutoComplete = false;
                return;
            }

            // Up to five stored baits match when their upper-cased text starts with the
            // upper-cased input, so the match ignores case. For example, "pik" matches "Pike jig".
            _filteredStoredBaits = Settings.Default.GetStoredBaits().Where(item => item.ToUpper().StartsWith(input.ToUpper())).Take(5).ToList();
            if (_filteredStoredBaits.Any())
            {
                ShowBaitAutoComplete = true;
            }
            else
            {
                ShowBaitAutoComplete = false;
            }

            // StoredBaits has no setter, so the replaced list is announced here.
            OnPropertyChanged(nameof(StoredBaits));
        }

        public bool ShowBaitAutoComplete
        {
            get => _showBaitAutoComplete;
            set
            {
                _showBaitAutoComplete = value;
                OnPropertyChanged(nameof(ShowBaitAutoComplete));
                if (_showBaitAutoComplete)
                {
                    // "AutoCompleteHeight" is announced by name, and only when the suggestions
                    // become visible.
                    OnPropertyChanged("AutoCompleteHeight");
                }
            }
        }

        /// <summary>
        /// Clears both selections and all lists, then fetches tournaments and fish types. It builds
        /// the fish type list in name order and picks a fish type from settings. It then adds the
        /// empty entry first and every tournament of that type, closed ones included, and picks a
        /// tournament. The two picks are assigned only at the end.
        /// </summary>
        public async Task PopulateTouramentsAndFishtypes()
        {
            ShowIndicator = true;
            IsBusy = true;
            // Setting the fish type to null runs FilterTournaments. If the list is non-empty, that
            // fills it with all tournaments, which the Clear calls below then remove.
            SelectedTournament = null;
            SelectedFishtype = null;
            // The lists are emptied here and rebuilt below.
            AvailableTournaments.Clear();
            AvailableFishtypes.Clear();
            AllTournaments.Clear();

            // Both requests start before either is awaited, so they can run at the same time.
            var tournamentsTask = _catchService.GetUserTournamentAsync(false);
            var allFishtypesTask = _catchService.GetAvailableFishTypesAsync();

            AllTournaments.AddRange((await tournamentsTask).ToList());
            var fishTypes = (await allFishtypesTask).ToList();

            foreach (var item in fishTypes.Select(item => new FishType
            {
                Id = item.Id,
                Name = item.ToLocalFishname()
            }).OrderBy(item => item.Name))
            {
                AvailableFishtypes.Add(item);
            }

            FishType selectedFishtype;
            if (Settings.Default.LatestSelectedFishtype.HasValue)
            {
                selectedFishtype = AvailableFishtypes.SingleOrDefault(f => f.Id == Settings.Default.LatestSelectedFishtype);
            }
            else
            {
                selectedFishtype = AvailableFishtypes.FirstOrDefault();
            }

            AvailableTournaments.Add(_emptyTournament);

            foreach (var tournament in AllTournaments)
            {
                // No fish type is found when the stored id is missing or the list is empty; then
                // no tournament matches.
                if (selectedFishtype?.Id == tournament.TournamentFishType.Id)
                {
                    AvailableTournaments.Add(tournament);
                }
            }

            Model.Contract.Tournament selectedTournament;
            if (Settings.Default.LatestSelectedTournament.HasValue)
            {
                // A stored -1 means empty was last chosen, so empty is used without searching.
                if (Settings.Default.LatestSelectedTournament.Value != _emptyTournament.Id)
                {
                    // The stored tournament is restored only if it is in the list with the chosen
                    // fish type. When selectedFishtype is null, no tournament was added above, so
                    // this predicate never runs.
                    if (AvailableTournaments.Where(t => t.Id != _emptyTournament.Id).Any(t => t.TournamentFishType.Id == selectedFishtype.Id && t.Id == Settings.Default.LatestSelectedTournament))
                    {
                        selectedTournament = AvailableTournaments.First(t => t.Id == Settings.Default.LatestSelectedTournament);
                    }
                    else
                    {
                        selectedTournament = _emptyTournament;
                    }
                }
                else
                {
                    selectedTournament = _emptyTournament;
                }
            }
            else
            {
                selectedTournament = _emptyTournament;
            }

            // The fish type is assigned first because its setter runs FilterTournaments. That
            // rebuilds the list as open tournaments plus a trailing empty entry and picks a
            // tournament. The next line then replaces that pick with the one computed above.
            SelectedFishtype = selectedFishtype;
            SelectedTournament = selectedTournament;

            IsBusy = false;
            ShowIndicator = false;
        }

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public ICommand UpdateCatchCommand => _updateCatchCommand ?? (_updateCatchCommand = new Command(async () =>
                                                  {
                                                      await Update();
                                                  }));

        /// <summary>
        /// Fills the form from the stored catch. Each value goes through its property setter, so
        /// the same checks apply, and a refused value leaves the field's previous content.
        /// AvailableFishtypes must already be loaded, or no fish type is found.
        /// </summary>
        public async Task LoadExistingCatch()
        {
            ShowIndicator = true;
            IsBusy = true;
            ShowOrHideError(null);

            var catchItem = await _catchService.GetCatch(_catchId);
            // Selecting the fish type makes FilterTournaments choose the tournament from settings,
            // not from the catch.
            SelectedFishtype = AvailableFishtypes.FirstOrDefault(f => f.Id == catchItem.Fishtype.Id);

            if (UseImperialUnits)
            {
                // The stored gram weight is split into pound and ounce strings for the two
                // imperial fields.
                var lbAndOz = catchItem.Weight.GramToLbsAndOz();
                WeightLbs = lbAndOz.Item1;
                WeightOz = lbAndOz.Item2;
            }
            else
            {
                // A null from the conversion becomes empty, so the setter clears the field.
                Weight = catchItem.Weight.WeightToLocalNoPrefix() ?? string.Empty;
            }

            // Images are copied only when present, so a catch without one leaves whatever the
            // photo view model held.
            if (!string.IsNullOrEmpty(catchItem.Image))
            {
                AddPhotoViewModel.Image1 = catchItem.Image;
                AddPhotoViewModel.Image1Height = catchItem.ImageHeight;
                AddPhotoViewModel.Image1Width = catchItem.ImageWidth;
            }

            if (!string.IsNullOrEmpty(catchItem.Image2))
            {
                AddPhotoViewModel.Image2 = catchItem.Image2;
                AddPhotoViewModel.Image2Height = catchItem.Image2Height;
                AddPhotoViewModel.Image2Width = catchItem.Image2Width;
            }

            Length = catchItem.Length.LengthToLocalNoPrefix() ?? string.Empty;
            Bait = catchItem.Bait;
            Note = catchItem.Note;

            IsBusy = false;
            ShowIndicator = false;
        }

        /// <summary>
        /// A failed validation also gets the general error alert, on top of the field error that
        /// UpdateCatch sets.
        /// </summary>
        private async Task Update()
        {
            if (await UpdateCatch())
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Success, AppResources.RegCatchSavedSuccess, AppResources.Ok);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Oops, AppResources.SaveCatchErrorUnknown, AppResources.Ok);
            }
        }

        /// <summary>
        /// Returns true only when the service reports success. It gathers the fields, converts
        /// imperial weight to grams, checks the selected tournament's required fields, adds the
        /// photos and sends the update. Any false result leaves the form as entered.
        /// </summary>
        private async Task<bool> UpdateCatch()
        {
            bool success = false;

            ShowIndicator = true;
            IsBusy = true;
            // Errors from an earlier attempt are cleared before checking again.
            ShowOrHideError(null);
            WeightError = null;
            LengthError = null;

            var catchModel = new UpdateCatchModel { FishType = SelectedFishtype, Bete = Bait, Note = Note };

            if (UseImperialUnits)
            {
                if (!string.IsNullOrEmpty(WeightLbs) || !string.IsNullOrEmpty(WeightOz))
                {
                    // The grams go through the Weight setter, so a result of 1000000 or more
                    // leaves Weight as it was. When both imperial fields are empty, Weight keeps
                    // its earlier text.
                    Weight = UnitExtensions.LbAndOzToGram(WeightLbs, WeightOz);
                }
            }

            if (!string.IsNullOrEmpty(Weight))
            {
                // Text that does not parse leaves WeightGrams without a value, the same as an
                // empty field.
                if (int.TryParse(Weight, out var weightValue))
                {
                    catchModel.WeightGrams = weightValue;
                }
            }

            if (!string.IsNullOrEmpty(Length))
            {
                if (int.TryParse(Length, out var lengthValue))
                {
                    catchModel.LengthCentimeters = lengthValue;
                }
            }

            if (SelectedTournament != null)
            {
                // The tournament rules are checked only when length or weight is missing. Length
                // is checked first, so a catch missing both reports only the length error.
                if (!catchModel.LengthCentimeters.HasValue || !catchModel.WeightGrams.HasValue)
                {
                    if (SelectedTournament.TournamentType.IsRequireLength())
                    {
                        if (!catchModel.LengthCentimeters.HasValue)
                        {
                            LengthError = AppResources.RegValidationErrorLength;
                            ShowIndicator = false;
                            IsBusy = false;
                            return false;
                        }
                    }

                    if (SelectedTournament.TournamentType.IsRequireWeight())
                    {
                        if (!catchModel.WeightGrams.HasValue)
                        {
                            WeightError = AppResources.RegValidationErrorWeight;
                            ShowIndicator = false;
                            IsBusy = false;
                            return false;
                        }
                    }
                }
            }

            // The checks above see the length as entered, and the ToCentimeters conversion comes
            // after them.
            catchModel.LengthCentimeters = catchModel.LengthCentimeters.ToCentimeters();
            catchModel.Image = AddPhotoViewModel.Image1Arr;
            catchModel.ImageHeight = AddPhotoViewModel.Image1Height;
            catchModel.ImageWidth = AddPhotoViewModel.Image1Width;
            catchModel.Image2 = AddPhotoViewModel.Image2Arr;
            catchModel.Image2Height = AddPhotoViewModel.Image2Height;
            catchModel.Image2Width = AddPhotoViewModel.Image2Width;
            catchModel.HasImage1 = AddPhotoViewModel.HasImage1;
            catchModel.HasImage2 = AddPhotoViewModel.HasImage2;

            try
            {
                // The empty entry, or a tournament whose id is null, sends a null tournament id,
                // so the catch is not linked to any tournament.
                if (SelectedTournament != null && SelectedTournament.Id != null && SelectedTournament.Id != _emptyTournament.Id)
                {
                    success = await _catchService.UpdateCatch(catchModel, SelectedTournament.Id.Value, _catchId);
                }
                else
                {
                    success = await _catchService.UpdateCatch(catchModel, null, _catchId);
                }

                if (success)
                {
                    // The bait is remembered only after a stored update. The reload then refreshes
                    // the form with the saved catch.
                    Settings.Default.LastUsedBait = Bait;
                    Settings.Default.SaveBait(Bait);
                    await LoadExistingCatch();
                }
            }
            catch (Exception)
            {
                // A reload that fails after a stored update leaves the save a success.
                if (!success)
                {
                    // An exception raised before success shows the connection error, and the
                    // method returns false.
                    ShowOrHideError(AppResources.SaveCatchErrorConnection);
                }
            }

            IsBusy = false;
            ShowIndicator = false;

            return success;
        }
    }
}
