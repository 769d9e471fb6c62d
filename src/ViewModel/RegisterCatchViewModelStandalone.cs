/*
 * Backs a catch-registration form. PopulateTouramentsAndFishtypes loads the user's competitions
 * and the fish species from the catch service, and the competition picker stays empty until it
 * runs. After that the picker follows the chosen species. Typed numbers are range-checked as they
 * are entered. RegisterCatch validates the form, collects position and photos, and saves the catch
 * either to the personal log or to a competition. Species and competition choices are written to
 * Settings as they change and read back on the next load. Two placeholder competitions with
 * negative ids stand for "my log" and "choose" inside the picker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlsaNex.Common;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.UserControls.Photo;
using AlsaNex.ViewModel.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using AlsaNex.Localization;

namespace AlsaNex.ViewModel
{
    public class RegisterCatchViewModelStandalone : BindableViewModel
    {
        /// <summary>
        /// When not null, PopulateTouramentsAndFishtypes preselects this competition, and that
        /// competition must appear exactly once in the loaded list.
        /// </summary>
        private readonly int? _tournamentId;
        private readonly ICatchService _catchService;
        private readonly ILocationHelper _locationHelper;
        /// <summary>
        /// Placeholder for saving to the personal log; its Id of -1 routes the save away from any
        /// competition.
        /// </summary>
        private readonly Model.Contract.Tournament _myLogTournament;
        /// <summary>
        /// Placeholder meaning nothing was picked; RegisterCatch compares against it by reference
        /// and refuses to save while it is selected.
        /// </summary>
        private readonly Model.Contract.Tournament _noTournamentSelected;

        private AddPhotoControlViewModel _addPhotoControlViewModel;

        /// <summary>
        /// Shown through LengthText, which appends the length unit description.
        /// </summary>
        private string _lengthText = AppResources.RegEnterLength;
        private string _lengthError;
        private string _weightError;
        private ICommand _returnCommand;
        private ICommand _registerCatchCommand;
        private bool _errorTextVisible;
        private string _registerErrorText;
        private string _weight;
        private string _weightLbs;
        private string _weightOz;
        private string _length;
        private string _bait;
        private string _note;
        private bool _enableInput = true;
        private bool _tournamentSelectedError;
        private FishType _selectedFishtype;
        private Model.Contract.Tournament _selectedTournament;
        private List<string> availableBaits;

        /// <summary>
        /// defaultPersonalLog affects only the first PopulateTouramentsAndFishtypes call: it picks
        /// "my log" when a real competition is stored, and it stops selections from being written
        /// to Settings until that call resets it.
        /// </summary>
        public RegisterCatchViewModelStandalone(AddPhotoControlViewModel addPhotoViewModel, int? tournamentId, bool defaultPersonalLog = false)
        {
            AddPhotoViewModel = addPhotoViewModel;
            _tournamentId = tournamentId;
            _locationHelper = new LocationHelper();
            _catchService = new CatchService();

            DefaultPersonalLog = defaultPersonalLog;

            AvailableFishtypes = new ObservableCollection<FishType>();
            // Loaded from the stored bait list, and read again after every save attempt.
            AvailableBaits = Settings.Default.GetStoredBaits();
            AvailableTournaments = new ObservableCollection<Model.Contract.Tournament>();
            AllTournaments = new List<Model.Contract.Tournament>();

            _myLogTournament = new Model.Contract.Tournament
            {
                Name = AppResources.Mylog,
                Id = -1,
            };

            _noTournamentSelected = new Model.Contract.Tournament
            {
                Name = AppResources.ChoosePicker,
                Id = -2,
            };
        }

        public bool UseImperialUnits
        {
            // An unset setting counts as metric, so grams are shown.
            get
            {
                if (Settings.Default.UseImperialUnits.HasValue)
                {
                    return Settings.Default.UseImperialUnits.Value;
                }

                return false;
            }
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

        /// <summary>
        /// While true, the SelectedTournament setter does not store the picked Id in Settings.
        /// </summary>
        public bool DefaultPersonalLog { get; set; }

        public string LengthError
        {
            get => _lengthError;
            set
            {
                _lengthError = value;
                OnPropertyChanged(nameof(LengthError));
                // HasLengthError depends on LengthError, so both notifications are raised
                // together.
                OnPropertyChanged(nameof(HasLengthError));
            }
        }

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

        public bool ShowImperialWeight => UseImperialUnits;

        public bool ShowSIWeight => !UseImperialUnits;

        public bool HasWeightError => !string.IsNullOrEmpty(WeightError);

        public List<Model.Contract.Tournament> AllTournaments { get; set; }

        public ICommand ReturnKeyboardCommand
        {
            get
            {
                // Created once and cached. Each execution forwards its string parameter through
                // MessagingCenter under "ReturnCommand", with this view model as sender, so the
                // page decides what the key does.
                return _returnCommand ?? (_returnCommand = new Command<string>((arg) =>
                {
                    MessagingCenter.Send(this, "ReturnCommand", arg);
                }));
            }
        }

        public ICommand RegisterCatchCommand
        {
            get
            {
                // Created once and cached; each execution runs SaveCatch.
                return _registerCatchCommand ?? (_registerCatchCommand = new Command(async () => await SaveCatch()));
            }
        }

        public string LengthText => _lengthText.WithLengthUnitDesc();

        public string WeightTextGram => $"{AppResources.RegEnterWeight} g";

        public string WeightTextLbs => $"{AppResources.RegEnterWeight} lbs";

        public string WeightTextOz => $"{AppResources.RegEnterWeight} oz";

        public bool ErrorTextVisible
        {
            get => _errorTextVisible;
            set
            {
                _errorTextVisible = value;
                OnPropertyChanged(nameof(ErrorTextVisible));
            }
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

        public bool EnableInput
        {
            get => _enableInput;
            set
            {
                _enableInput = value;
                OnPropertyChanged(nameof(EnableInput));
            }
        }

        public string Fishtype { get; set; }

        public string Weight
        {
            get { return this._weight; }
            set
            {
                // Only whole numbers or empty text are accepted. Empty text leaves weightResult at
                // 0, so it passes the limit and clears the field. "12a" or "1000000" keep the old
                // value. PropertyChanged is raised either way, so the bound entry shows the stored
                // value again after a rejected edit.
                if (int.TryParse(value, out var weightResult) || string.IsNullOrEmpty(value))
                {
                    if (weightResult < 1000000)
                    {
                        this._weight = value;
                    }
                }

                OnPropertyChanged(nameof(this.Weight));
            }
        }

        public string WeightLbs
        {
            get { return this._weightLbs; }
            set
            {
                if (int.TryParse(value, out var weightResult) || string.IsNullOrEmpty(value))
                {
                    // Pounds are limited to 0–999 by the same rules as Weight.
                    if (weightResult < 1000)
                    {
                        this._weightLbs = value;
                    }
                }

                OnPropertyChanged(nameof(this.WeightLbs));
            }
        }

        public string WeightOz
        {
            get { return this._weightOz; }
            set
            {
                if (int.TryParse(value, out var weightResult) || string.IsNullOrEmpty(value))
                {
                    // Ounces below 16 are accepted, so "15" is kept and "16" is rejected.
                    if (weightResult < 16)
                    {
                        this._weightOz = value;
                    }
                }

                OnPropertyChanged(nameof(this.WeightOz));
            }
        }

        public string Length
        {
            get { return this._length; }
            set
            {
                // Any whole number or empty text is accepted; other text keeps the previous value,
                // and the entry is refreshed either way.
                if (int.TryParse(value, out _) || string.IsNullOrEmpty(value))
                {
                    this._length = value;
                }

                OnPropertyChanged(nameof(this.Length));
            }
        }

        public List<string> AvailableBaits
        {
            get
            {
                return availableBaits;
            }
            set
            {
                availableBaits = value;
                OnPropertyChanged(nameof(AvailableBaits));
            }
        }

        public string Bait
        {
            // Null is read as empty text, so the saved model and the stored bait list never
            // receive null from here.
            get { return this._bait ?? string.Empty; }
            set
            {
                this._bait = value;
                OnPropertyChanged(nameof(this.Bait));
            }
        }

        public string Note
        {
            get { return this._note; }
            set
            {
                // Text of 40 characters or more is rejected, and the previous note is kept and
                // re-sent to the view.
                if (value.Length < 40)
                {
                    this._note = value;
                }

                OnPropertyChanged(nameof(this.Note));
            }
        }

        /// <summary>
        /// Only success gets an alert; failures are already shown through RegisterErrorText by
        /// RegisterCatch.
        /// </summary>
        private async Task SaveCatch()
        {
            if (await this.RegisterCatch())
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Success, AppResources.RegCatchSavedSuccess, AppResources.Ok);
            }
        }

        public bool TournamentSelectedError
        {
            get => _tournamentSelectedError;
            set
            {
                _tournamentSelectedError = value;
                OnPropertyChanged(nameof(TournamentSelectedError));
            }
        }

        /// <summary>
        /// Returns true only when the service reports a saved catch. Validation failures return
        /// early with input re-enabled. Every path ends with ShowIndicator off and EnableInput on.
        /// </summary>
        private async Task<bool> RegisterCatch()
        {
            var success = false;
            // Input stays disabled while the save runs, and earlier error states are cleared
            // first.
            this.ShowIndicator = true;
            this.EnableInput = false;
            this.ShowOrHideError(null);
            this.WeightError = null;
            this.LengthError = null;
            this.TournamentSelectedError = false;

            // The "choose" placeholder blocks saving. The page is asked to scroll to the top so
            // the flagged picker is visible.
            if (SelectedTournament == _noTournamentSelected)
            {
                this.TournamentSelectedError = true;
                this.EnableInput = true;
                this.ShowIndicator = false;
                MessagingCenter.Send(this, "ScrollToTop");
                return false;
            }

            var regCatch = new RegisterModel();
            regCatch.FishType = this.SelectedFishtype;
            regCatch.Bete = this.Bait;
            regCatch.Note = this.Note;

            // In imperial mode, pounds and ounces are converted to a gram string. It goes through
            // the Weight setter, so the setter's range rule applies to the converted value as
            // well.
            if (UseImperialUnits)
            {
                if (!string.IsNullOrEmpty(WeightLbs) || !string.IsNullOrEmpty(WeightOz))
                {
                    Weight = UnitExtensions.LbAndOzToGram(WeightLbs, WeightOz);
                }
            }

            // Text that does not parse leaves WeightGrams null, which the competition checks below
            // treat as missing.
            if (!string.IsNullOrEmpty(this.Weight))
            {
                if (int.TryParse(this.Weight, out var weightTextResult))
                {
                    regCatch.WeightGrams = weightTextResult;
                }
            }

            if (!string.IsNullOrEmpty(this.Length))
            {
                if (int.TryParse(this.Length, out var lengthTextResult))
                {
                    regCatch.LengthCentimeters = lengthTextResult;
                }
            }

            // Length is checked before weight, so only one validation error shows at a time. For
            // example, a length-requiring competition with both fields empty reports only the
            // length error.
            if (this.SelectedTournament != null)
            {
                if (!regCatch.LengthCentimeters.HasValue || !regCatch.WeightGrams.HasValue)
                {
                    if (this.SelectedTournament.TournamentType.IsRequireLength())
                    {
                        if (!regCatch.LengthCentimeters.HasValue)
                        {
                            this.LengthError = AppResources.RegValidationErrorLength;
                            this.ShowIndicator = false;
                            this.EnableInput = true;
                            return false;
                        }
                    }

                    if (this.SelectedTournament.TournamentType.IsRequireWeight())
                    {
                        if (!regCatch.WeightGrams.HasValue)
                        {
                            this.WeightError = AppResources.RegValidationErrorWeight;
                            this.ShowIndicator = false;
                            this.EnableInput = true;
                            return false;
                        }
                    }
                }
            }

            Location location = null;
            // A failed or throwing location lookup only marks the catch as having no position; the
            // save still goes ahead.
            if (Settings.Default.AllowPosition)
            {
                try
                {
                    location = await this._locationHelper.GetLocationAsync(GeolocationAccuracy.Medium);
                    if (location != null)
                    {
                        regCatch.HasValidPosition = true;
                    }
                    else
                    {
                        regCatch.HasValidPosition = false;
                    }
                }
                catch
                {
                    regCatch.HasValidPosition = false;
                }
            }
            else
            {
                regCatch.HasValidPosition = false;
            }

            // The length is passed through ToCentimeters only after validation, so validation sees
            // the typed value.
            regCatch.LengthCentimeters = regCatch.LengthCentimeters.ToCentimeters();

            // HasValidPosition is true only when location was returned non-null, so reading its
            // coordinates here is covered.
            if (regCatch.HasValidPosition)
            {
                regCatch.Lat = location.Latitude;
                regCatch.Long = location.Longitude;
            }

            // If only the second photo slot is filled, that photo is moved into the first slot so
            // Image is filled before Image2. Otherwise both slots are copied as they are.
            if (AddPhotoViewModel.Image1Arr == null && AddPhotoViewModel.Image2Arr != null)
            {
                regCatch.Image = AddPhotoViewModel.Image2Arr;
                regCatch.ImageHeight = AddPhotoViewModel.Image2Height;
                regCatch.ImageWidth = AddPhotoViewModel.Image2Width;
                regCatch.Image2 = null;
                regCatch.Image2Height = null;
                regCatch.Image2Width = null;
            }
            else
            {
                regCatch.Image = AddPhotoViewModel.Image1Arr;
                regCatch.ImageHeight = AddPhotoViewModel.Image1Height;
                regCatch.ImageWidth = AddPhotoViewModel.Image1Width;
                regCatch.Image2 = AddPhotoViewModel.Image2Arr;
                regCatch.Image2Height = AddPhotoViewModel.Image2Height;
                regCatch.Image2Width = AddPhotoViewModel.Image2Width;
            }

            try
            {
                // No competition, a competition without an Id, or the "my log" placeholder (-1)
                // saves to the personal log. Any other Id saves to that competition and removes
                // that competition's cached latest view.
                if (this.SelectedTournament == null || !this.SelectedTournament.Id.HasValue || this.SelectedTournament.Id == _myLogTournament.Id)
                {
                    success = await this._catchService.SaveCatch(regCatch);
                    await GoogleAnalyticsHelper.SendEvent("SaveMyLogCatch");
                }
                else
                {
                    success = await this._catchService.SaveCatch(regCatch, SelectedTournament.Id.Value);
                    await GoogleAnalyticsHelper.SendEvent("SaveTournamentCatch");
                    AppCache.Instance.Delete($"latestview_{SelectedTournament.Id}");
                }

                // On success, the cached personal view is dropped, the bait is remembered as last
                // used and added to storage, and the form is emptied. The species and competition
                // choices stay as they were.
                if (success)
                {
                    AppCache.Instance.Delete("personalview_appearing");
                    Settings.Default.LastUsedBait = Bait;
                    Settings.Default.SaveBait(Bait);

                    ClearForm();
                }
                else
                {
                    this.ShowOrHideError(AppResources.SaveCatchErrorUnknown);
                }
            }
            catch (Exception)
            {
                // Any exception from the save or the analytics calls is reported as a connection
                // error.
                this.ShowOrHideError(AppResources.SaveCatchErrorConnection);
                success = false;
            }

            // SaveBait may have added a bait, so the stored list is read again for the suggestions.
            AvailableBaits = Settings.Default.GetStoredBaits();
            this.EnableInput = true;
            this.ShowIndicator = false;
            return success;
        }

        public ObservableCollection<FishType> AvailableFishtypes { get; set; }

        public ObservableCollection<Model.Contract.Tournament> AvailableTournaments { get; set; }

        /// <summary>
        /// Runs from the SelectedFishtype setter. It returns at once while the picker list is
        /// empty. Otherwise it rebuilds the list from AllTournaments and resets the selection.
        /// </summary>
        private void FilterTournaments()
        {
            if (!AvailableTournaments.Any())
            {
                return;
            }

            this.SelectedTournament = null;
            AvailableTournaments.Clear();

            if (this.SelectedFishtype != null)
            {
                // Keeps open competitions that accept several species or match the chosen one.
                // IsMultipleSpecies is tested first, so TournamentFishType is only read for
                // single-species competitions.
                foreach (var availableTournament in AllTournaments.Where(t => (t.IsMultipleSpecies || t.TournamentFishType.Id == SelectedFishtype.Id) && t.IsClosed == false).ToList())
                {
                    AvailableTournaments.Add(availableTournament);
                }

                // With a species chosen, the placeholders go after the real competitions.
                AvailableTournaments.Add(this._noTournamentSelected);
                AvailableTournaments.Add(this._myLogTournament);
            }
            else
            {
                foreach (var tournament in AllTournaments)
                {
                    AvailableTournaments.Add(tournament);
                }
            }

            // With a species chosen, a count of two means only the placeholders were added, so no
            // real competition fits.
            if (AvailableTournaments.Count == 2)
            {
                SelectedTournament = _noTournamentSelected;
                return;
            }

            // Restores the stored competition when it is still listed; otherwise "choose" is
            // selected.
            if (Settings.Default.LatestSelectedTournament is int latestSelectedTournamentId)
            {
                var selectedTournament = this.AvailableTournaments.FirstOrDefault(t => t.Id == latestSelectedTournamentId);
                if (selectedTournament != null)
                {
                    this.SelectedTournament = selectedTournament;
                }
                else
                {
                    SelectedTournament = _noTournamentSelected;
                }
            }
            else
            {
                SelectedTournament = _noTournamentSelected;
            }
        }

        public async Task PopulateTouramentsAndFishtypes()
        {
            // Resetting the selections runs their setters. Clearing the species with the old list
            // still filled runs FilterTournaments once before the lists are cleared.
            this.IsBusy = true;
            this.EnableInput = false;
            this.SelectedTournament = null;
            this.SelectedFishtype = null;
            this.AvailableTournaments.Clear();
            this.AvailableFishtypes.Clear();
            this.AllTournaments.Clear();
            // Both requests are started before either is awaited, so they run at the same time.
            var availableTournamentsTask = this._catchService.GetUserTournamentAsync(true);
            var allFishtypesTask = this._catchService.GetAvailableFishTypesAsync();

            this.AllTournaments.AddRange((await availableTournamentsTask).ToList());

            // Species get their local names and are sorted by those names. Multi-species types are
            // left out of the picker.
            foreach (var availableFishtype in (await allFishtypesTask).ToList().Select(item => new FishType
            {
                Id = item.Id,
                Name = item.ToLocalFishname()
            }).OrderBy(item => item.Name))
            {
                if (!FishTypeHelper.IsMultipleSpeciesFishType(availableFishtype))
                {
                    this.AvailableFishtypes.Add(availableFishtype);
                }
            }

            FishType selectedFishtype;
            Model.Contract.Tournament selectedTournament;
            // With no competition given, species choice falls back to the last stored species,
            // then to the first one alphabetically. A stored species no longer offered, or an empty
            // species list, leaves no species selected.
            if (_tournamentId == null)
            {
                if (Settings.Default.LatestSelectedFishtype.HasValue && !FishTypeHelper.IsMultipleSpeciesFishType(Settings.Default.LatestSelectedFishtype.Value))
                {
                    selectedFishtype = this.AvailableFishtypes.SingleOrDefault(f => f.Id == Settings.Default.LatestSelectedFishtype.Value);
                }
                else
                {
                    selectedFishtype = this.AvailableFishtypes.FirstOrDefault();
                }

                // Multi-species competitions are always offered; a single-species competition is
                // offered only when it matches the chosen species.
                foreach (var tournament in this.AllTournaments)
                {
                    if (tournament.IsMultipleSpecies)
                    {
                        AvailableTournaments.Add(tournament);
                    }
                    else if (selectedFishtype?.Id == tournament.TournamentFishType.Id)
                    {
                        AvailableTournaments.Add(tournament);
                    }
                }

                // Placeholders go first here: "choose" at index 0, "my log" at index 1.
                AvailableTournaments.Insert(0, this._noTournamentSelected);
                AvailableTournaments.Insert(1, this._myLogTournament);

                // A stored placeholder id (-1 or -2) counts as no stored competition.
                var hasAvailableTournament = Settings.Default.LatestSelectedTournament.HasValue && Settings.Default.LatestSelectedTournament != _myLogTournament.Id && Settings.Default.LatestSelectedTournament != _noTournamentSelected.Id;
                if (hasAvailableTournament)
                {
                    // The stored competition is reused only if it is listed with the selected
                    // species as its fish type.
                    var availableTournamentExist = this.AvailableTournaments.Any(t => t.TournamentFishType != null && t.TournamentFishType.Id == selectedFishtype?.Id && t.Id == Settings.Default.LatestSelectedTournament);
                    // DefaultPersonalLog takes precedence, but only in this branch, where a real
                    // competition was stored.
                    if (DefaultPersonalLog)
                    {
                        selectedTournament = _myLogTournament;
                    }
                    else if (availableTournamentExist)
                    {
                        selectedTournament = this.AvailableTournaments.First(t => t.Id == Settings.Default.LatestSelectedTournament);
                    }
                    else
                    {
                        selectedTournament = this._noTournamentSelected;
                    }
                }
                else
                {
                    selectedTournament = this._noTournamentSelected;
                }
            }
            else
            {
                // Single throws if the preset id is missing from the loaded competitions or
                // appears more than once.
                var presetTournament = AllTournaments.Single(t => t.Id == _tournamentId);
                // A multi-species preset takes the species from Settings, falling back to the
                // first species. A single-species preset uses its own species, or none if that
                // species is not in the picker.
                if (presetTournament.IsMultipleSpecies)
                {
                    if (Settings.Default.LatestSelectedFishtype.HasValue && !FishTypeHelper.IsMultipleSpeciesFishType(Settings.Default.LatestSelectedFishtype.Value))
                    {
                        selectedFishtype = this.AvailableFishtypes.SingleOrDefault(f => f.Id == Settings.Default.LatestSelectedFishtype.Value);
                    }
                    else
                    {
                        selectedFishtype = this.AvailableFishtypes.FirstOrDefault();
                    }
                }
                else
                {
                    selectedFishtype = AvailableFishtypes.SingleOrDefault(f => f.Id == presetTournament.TournamentFishType.Id);
                }

                // For a preset, "my log" is listed first, followed by competitions whose fish type
                // matches the selected species.
                AvailableTournaments.Insert(0, this._myLogTournament);
                foreach (var tournament in AllTournaments)
                {
                    if (tournament.TournamentFishType != null && selectedFishtype?.Id == tournament.TournamentFishType.Id)
                    {
                        this.AvailableTournaments.Add(tournament);
                    }
                }

                selectedTournament = presetTournament;
            }

            // Setting the species runs FilterTournaments on the non-empty list built above. That
            // replaces the list with the filtered version and picks a competition, and the next
            // assignment overrides that pick.
            this.SelectedFishtype = selectedFishtype;
            this.SelectedTournament = selectedTournament;
            // Cleared so later picks are stored in Settings again.
            this.DefaultPersonalLog = false;
            this.EnableInput = true;
            this.IsBusy = false;
        }

        public FishType SelectedFishtype
        {
            get => _selectedFishtype;
            set
            {
                _selectedFishtype = value;

                // Only ids below 999 are stored as the latest species; the competition list is
                // refiltered for every assignment, null included.
                if (value != null && value.Id < 999)
                {
                    Settings.Default.LatestSelectedFishtype = value.Id;
                }

                FilterTournaments();

                OnPropertyChanged(nameof(SelectedFishtype));
            }
        }

        public Model.Contract.Tournament SelectedTournament
        {
            get => _selectedTournament;
            set
            {
                _selectedTournament = value;
                // Placeholder ids are stored too, so a later load can find -1 or -2 and treat them
                // as "no stored competition".
                if (value != null && !DefaultPersonalLog)
                {
                    Settings.Default.LatestSelectedTournament = value.Id;
                }

                OnPropertyChanged(nameof(SelectedTournament));
            }
        }

        private void ShowOrHideError(string message)
        {
            // Null or empty text hides the error line and blanks its text.
            if (string.IsNullOrEmpty(message))
            {
                ErrorTextVisible = false;
                RegisterErrorText = string.Empty;
            }
            else
            {
                ErrorTextVisible = true;
                RegisterErrorText = message;
            }
        }

        private void ClearForm()
        {
            // Empty text passes every field's setter check, so all fields really are cleared. Both
            // photos, their byte arrays and their sizes are reset as well.
            Weight = string.Empty;
            WeightLbs = string.Empty;
            WeightOz = string.Empty;
            Length = string.Empty;
            Bait = string.Empty;
            Note = string.Empty;
            AddPhotoViewModel.Image1 = null;
            AddPhotoViewModel.Image2 = null;
            AddPhotoViewModel.Image1Arr = null;
            AddPhotoViewModel.Image1Width = null;
            AddPhotoViewModel.Image1Height = null;
            AddPhotoViewModel.Image2Arr = null;
            AddPhotoViewModel.Image2Width = null;
            AddPhotoViewModel.Image2Height = null;
        }
    }
}
