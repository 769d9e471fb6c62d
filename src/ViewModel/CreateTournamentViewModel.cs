/*
 * Backs the create-tournament page. It loads fish types and tournament modes from the catch
 * service into bound collections and collects the tournament's name and options, with dates,
 * information and rules taken from the nested TournamentInfoViewModel. On save it sends all of
 * these to the service in one call. The loaders must run before a save, because SaveTournament
 * reads SelectedTournamentTypeItem.Tournamenttype and only PopulateTournamentModes sets that
 * selection. A successful save stores the returned invitation code, hides the input fields and
 * lets ShareCommand pass that code to the platform share sheet.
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
using AlsaNex.Localization;
using AlsaNex.Model.Contract;
using AlsaNex.Repository;
using AlsaNex.UserControls.TournamentInfo;
using AlsaNex.ViewModel.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    public class CreateTournamentViewModel : BindableViewModel
    {
        #region Fields

        /// <summary>
        /// Created in the constructor; every load and the save in this class go through this one
        /// service instance.
        /// </summary>
        private readonly ICatchService _catchService;
        private TournamentInfoViewModel _tournamentInfoViewModel;
        private FishType _selectedFishtype;
        private string _tournamentName;
        private string _customInvitationCode;
        private bool _tournamentCreated;
        private string _invitationCode;

        private ICommand _saveCommand;
        private ICommand _shareCommand;

        private bool _errorTextVisible;
        /// <summary>
        /// Starts true so the form is shown from the start; only a successful SaveTournament sets
        /// it to false.
        /// </summary>
        private bool _showInputFields = true;
        private bool _useMultipleSpecies;
        private bool _tournamentLocked;
        /// <summary>
        /// Defaults to true, so catch locations stay visible unless the user turns this off; the
        /// value is passed to the save call unchanged.
        /// </summary>
        private bool _catchlocationVisible = true;

        private string _registerErrorText;
        private string _fishtypeError;
        private bool _tournamentNameError;

        private TournamentTypeItem _selectedTournamentTypeItem;

        #endregion

        public CreateTournamentViewModel()
        {
            // The code here only clears and refills these collections after creating them, so
            // views bound to them keep the same instances.
            _catchService = new CatchService();
            AvailableFishtypes = new ObservableCollection<FishType>();
            TournamentModes = new ObservableCollection<TournamentTypeItem>();
            TournamentInfoViewModel = new TournamentInfoViewModel();
        }

        #region Properties

        public TournamentInfoViewModel TournamentInfoViewModel
        {
            get => _tournamentInfoViewModel;
            set
            {
                _tournamentInfoViewModel = value;
                OnPropertyChanged(nameof(TournamentInfoViewModel));
            }
        }

        public ObservableCollection<FishType> AvailableFishtypes { get; set; }

        /// <summary>
        /// Turns the service's numeric tournament types into picker items with localized
        /// descriptions. The output keeps the order in which the service returned the types.
        /// </summary>
        public async Task<IEnumerable<TournamentTypeItem>> GetTournamentModes()
        {
            var tournamentTypes = await _catchService.GetAvailableTournamentTypes();

            var itemsSource = new List<TournamentTypeItem>();

            foreach (var element in tournamentTypes)
            {
                // A number with no matching TournamentType member is skipped, so an unknown value
                // from the service never reaches the cast below.
                if (!Enum.IsDefined(typeof(TournamentType), element)) continue;

                // Each handled value maps to its own localized label; a defined value with no case
                // here falls through the switch and adds nothing.
                switch ((TournamentType)element)
                {
                    case TournamentType.MaxWeight:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.MaxWeight,
                            Description = AppResources.MaxWeight
                        });
                        break;
                    case TournamentType.MaxLength:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.MaxLength,
                            Description = AppResources.MaxLength
                        });
                        break;
                    case TournamentType.TotalLengthTop2:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop2,
                            Description = AppResources.Top2Length
                        });
                        break;
                    case TournamentType.TotalWeightTop2:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop2,
                            Description = AppResources.Top2Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop3:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop3,
                            Description = AppResources.Top3Length
                        });
                        break;
                    case TournamentType.TotalWeightTop3:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop3,
                            Description = AppResources.Top3Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop4:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop4,
                            Description = AppResources.Top4Length
                        });
                        break;
                    case TournamentType.TotalWeightTop4:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop4,
                            Description = AppResources.Top4Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop5:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop5,
                            Description = AppResources.Top5Length
                        });
                        break;
                    case TournamentType.TotalWeightTop5:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop5,
                            Description = AppResources.Top5Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop6:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop6,
                            Description = AppResources.Top6Length
                        });
                        break;
                    case TournamentType.TotalWeightTop6:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop6,
                            Description = AppResources.Top6Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop7:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop7,
                            Description = AppResources.Top7Length
                        });
                        break;
                    case TournamentType.TotalWeightTop7:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop7,
                            Description = AppResources.Top7Weight
                        });
                        break;
                    case TournamentType.TotalLengthTop8:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalLengthTop8,
                            Description = AppResources.Top8Length
                        });
                        break;
                    case TournamentType.TotalWeightTop8:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.TotalWeightTop8,
                            Description = AppResources.Top8Weight
                        });
                        break;
                    case TournamentType.MaxCount:
                        itemsSource.Add(new TournamentTypeItem()
                        {
                            Tournamenttype = TournamentType.MaxCount,
                            Description = AppResources.TotalCount
                        });
                        break;
                }
            }

            return itemsSource;
        }

        public FishType SelectedFishType
        {
            get => _selectedFishtype;
            set
            {
                // Id 1000 is the "-" placeholder inserted by UseMultipleSpecies. The below-999
                // check keeps that placeholder, and null, from being saved as the latest choice,
                // so PopulateFishtypes later restores a real fish type.
                if (value != null && value.Id < 999)
                {
                    Settings.Default.LatestSelectedFishtype = value.Id;
                }

                _selectedFishtype = value;
                OnPropertyChanged(nameof(SelectedFishType));
            }
        }

        public Color PickerTextColor
        {
            get
            {
                // Grey when the picker is disabled, otherwise the app's resource colour. It has no
                // backing field, so UseMultipleSpecies raises its change event.
                if (!IsSelectFishtypeEnabled) return Color.LightGray;

                return (Color)Application.Current.Resources["BelverexBlack"];
            }
        }

        public string TournamentName
        {
            get => _tournamentName;
            set
            {
                // Values of 28 or more characters are dropped, but the change event still fires so
                // the bound entry re-reads the kept value. For example, a 27-character name is
                // stored, and typing a 28th character is undone.
                if (value.Length < 28)
                {
                    _tournamentName = value;
                }

                OnPropertyChanged(nameof(TournamentName));
            }
        }

        public string CustomInvitationCode
        {
            get => _customInvitationCode;
            set
            {
                // Same pattern as TournamentName with a limit of 50: up to 49 characters are
                // stored, and a longer value leaves the previous code in place.
                if (value.Length < 50)
                {
                    _customInvitationCode = value;
                }

                OnPropertyChanged(nameof(CustomInvitationCode));
            }
        }

        public bool TournamentCreated
        {
            get => _tournamentCreated;
            set
            {
                _tournamentCreated = value;
                OnPropertyChanged(nameof(TournamentCreated));
            }
        }

        public bool ShowInputField
        {
            get => _showInputFields;
            set
            {
                _showInputFields = value;
                OnPropertyChanged(nameof(ShowInputField));
            }
        }

        public string InvitationCode
        {
            get => _invitationCode;
            set
            {
                _invitationCode = value;
                OnPropertyChanged(nameof(InvitationCode));
            }
        }

        public ICommand SaveCommand
        {
            // The command is created on first access and cached, so every read returns the same
            // instance.
            get { return _saveCommand ?? (_saveCommand = new Command(async () => await SaveTournament())); }
        }

        public ICommand ShareCommand
        {
            get { return _shareCommand ?? (_shareCommand = new Command(async () => await ShareTournament())); }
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

        public bool CatchLocationVisible
        {
            get => _catchlocationVisible;
            set
            {
                _catchlocationVisible = value;
                OnPropertyChanged(nameof(CatchLocationVisible));
            }
        }

        /// <summary>
        /// The picker is editable only when input is enabled (EnableInput, inherited) and the
        /// tournament uses a single species.
        /// </summary>
        public bool IsSelectFishtypeEnabled => EnableInput && UseMultipleSpecies == false;

        public bool UseMultipleSpecies
        {
            get => _useMultipleSpecies;
            set
            {
                // For multiple species, a "-" entry with Id 1000 goes to the top of the list and
                // is selected, so the save sends this placeholder instead of a real fish type.
                if (value)
                {
                    AvailableFishtypes.Insert(0, new FishType()
                    {
                        Id = 1000,
                        Name = "-"
                    });

                    SelectedFishType = AvailableFishtypes.First();
                }
                else
                {
                    // Turning the option off removes index 0 whenever any item has Id 1000, which
                    // relies on the placeholder still being first. The selection itself is not
                    // changed here.
                    if (AvailableFishtypes.Any(f => f.Id == 1000))
                    {
                        AvailableFishtypes.RemoveAt(0);
                    }
                }

                _useMultipleSpecies = value;
                OnPropertyChanged(nameof(UseMultipleSpecies));
                // Both computed properties depend on this value, so their bindings are told to
                // re-read it.
                OnPropertyChanged(nameof(IsSelectFishtypeEnabled));
                OnPropertyChanged(nameof(PickerTextColor));
            }
        }

        public bool TournamentLocked
        {
            get => _tournamentLocked;
            set
            {
                _tournamentLocked = value;
                OnPropertyChanged(nameof(TournamentLocked));
            }
        }

        #region ErrorProperties

        public string RegisterErrorText
        {
            get => _registerErrorText;
            set
            {
                _registerErrorText = value;
                OnPropertyChanged(nameof(RegisterErrorText));
            }
        }

        /// <summary>
        /// Derived from FishtypeError; the FishtypeError setter raises this property's change
        /// event.
        /// </summary>
        public bool HasFishtypeError => !string.IsNullOrEmpty(FishtypeError);

        public string FishtypeError
        {
            get => _fishtypeError;
            set
            {
                _fishtypeError = value;
                OnPropertyChanged(nameof(FishtypeError));
                OnPropertyChanged(nameof(HasFishtypeError));
            }
        }

        public bool HasTournamentNameError
        {
            get => _tournamentNameError;
            set
            {
                _tournamentNameError = value;
                OnPropertyChanged(nameof(HasTournamentNameError));
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Builds a share text from the current user name, localized fragments, the tournament name
        /// and the invitation code, with CRLF line breaks between the parts.
        /// </summary>
        private async Task ShareTournament()
        {
            var message = Settings.Default.CurrentUserName + " " +
                          AppResources.ShareMessageStart + " " + TournamentName + "! \r\n" +
                          AppResources.ShareMessageJointWithCode + "\r\n " + InvitationCode + "\r\n\r\n" +
                          AppResources.ShareMessageDownload;

            var title = AppResources.ShareMessagTitle + " " + Settings.Default.CurrentUserName;

            var request = new ShareTextRequest()
            {
                Text = message,
                Title = title
            };

            // Hands the text and title to the platform share sheet through Xamarin.Essentials.
            await Xamarin.Essentials.Share.RequestAsync(request);
        }

        private async Task SaveTournament()
        {
            // Clears the previous error text and the name flag first, so a retry does not show
            // errors from the last attempt.
            IsBusy = true;
            ShowOrHideError(null);
            HasTournamentNameError = false;

            // An empty name stops the save before any service call. "ScrollToTop" is sent through
            // MessagingCenter with this view model as sender, for whatever subscribes to it.
            if (string.IsNullOrEmpty(TournamentName))
            {
                HasTournamentNameError = true;
                IsBusy = false;
                MessagingCenter.Send(this, "ScrollToTop");
                return;
            }

            // Sends every form value in a single call. UseMultipleSpecies is passed alongside the
            // fish type, which is the placeholder when that option is on.
            var response = await _catchService.SaveTournamentAsync(SelectedFishType, SelectedTournamentTypeItem.Tournamenttype, TournamentName, CatchLocationVisible, CustomInvitationCode, TournamentLocked, TournamentInfoViewModel.Start, TournamentInfoViewModel.End, TournamentInfoViewModel.TournamentInformation, TournamentInfoViewModel.TournamentRules, UseMultipleSpecies);

            // Item1 is the invitation code and Item2 an error message; an empty message means
            // success, unless the code is empty too, which is a failure with no message.
            InvitationCode = response.Item1;
            // An empty code always counts as a failure: ("", "x") shows the connection error and
            // not "x". ("ABC", "") is a success, and ("ABC", "err") shows "err".
            var errorMessage = string.IsNullOrEmpty(response.Item1) ? AppResources.ConnectionError : response.Item2;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // On failure the form stays editable so the user can correct it and resubmit;
                // InvitationCode still holds whatever the service returned.
                ShowInputField = true;
                TournamentCreated = false;
                await Application.Current.MainPage.DisplayAlert(AppResources.Failed, errorMessage, AppResources.Ok);
            }
            else
            {
                // Removes the "personalview_appearing" entry from the app cache, so later reads of
                // that key find nothing.
                AppCache.Instance.Delete("personalview_appearing");

                await GoogleAnalyticsHelper.SendEvent("CreateTournament");

                // Hides the form and marks the tournament as created; InvitationCode now holds the
                // code that ShareTournament sends.
                ShowInputField = false;
                TournamentCreated = true;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Clears the selection before reloading, so no fish type from the previous list stays
        /// selected.
        /// </summary>
        public async Task OnAppearingAsync()
        {
            SelectedFishType = null;
            await RefreshAvailableFishtypes();
        }

        /// <summary>
        /// Unlike PopulateFishtypes, this adds the service's items exactly as returned: names are
        /// not localized, the list is not sorted and no earlier choice is restored.
        /// </summary>
        private async Task RefreshAvailableFishtypes()
        {
            IsBusy = true;
            AvailableFishtypes.Clear();

            var availableFishtypes = await _catchService.GetAvailableFishTypesAsync();

            foreach (var item in availableFishtypes)
            {
                AvailableFishtypes.Add(item);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Reloads fish types with localized names, sorted by name, then restores the last choice
        /// saved by SelectedFishType or falls back to the first entry.
        /// </summary>
        public async Task PopulateFishtypes()
        {
            IsBusy = true;
            
            var availableFishtypes = await GetAvailableFishtypes();

            // An empty list returns early; GetAvailableFishtypes has already cleared IsBusy.
            if (!availableFishtypes.Any()) return;

            var itemsSource = new List<FishType>();

            foreach (var element in availableFishtypes)
            {
                // Each name is overwritten in place with its localized form, so both the sort
                // below and the picker use it.
                element.Name = element.ToLocalFishname();
                itemsSource.Add(element);
            }

            var orderedItemSource = itemsSource.OrderBy(f => f.Name);
            foreach (var element in orderedItemSource)
            {
                AvailableFishtypes.Add(element);
            }

            // Restores the saved choice. If that Id is not in the new list, FirstOrDefault yields
            // null and nothing is selected.
            if (Settings.Default.LatestSelectedFishtype != null)
            {
                SelectedFishType =
                    AvailableFishtypes.FirstOrDefault(f => f.Id == Settings.Default.LatestSelectedFishtype.Value);
            }
            else
            {
                // First cannot throw here, because an empty list returned earlier.
                SelectedFishType = AvailableFishtypes.First();
            }

            IsBusy = false;
        }

        private async Task<IEnumerable<FishType>> GetAvailableFishtypes()
        {
            IsBusy = true;
            // The bound collection is emptied before the fetch, so the caller appends to an empty
            // list. IsBusy is cleared here, before the caller finishes its own work.
            AvailableFishtypes.Clear();

            var availableFishtypes = await _catchService.GetAvailableFishTypesAsync();

            IsBusy = false;

            return availableFishtypes;
        }

        /// <summary>
        /// A null or empty message hides the error text and blanks it; any other message is shown.
        /// SaveTournament calls this with null to reset.
        /// </summary>
        private void ShowOrHideError(string message)
        {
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

        public ObservableCollection<TournamentTypeItem> TournamentModes { get; set; }

        public TournamentTypeItem SelectedTournamentTypeItem
        {
            get => _selectedTournamentTypeItem;
            set
            {
                _selectedTournamentTypeItem = value;
                OnPropertyChanged(nameof(SelectedTournamentTypeItem));
            }
        }

        public async Task PopulateTournamentModes()
        {
            var tournamentModeItems = await GetTournamentModes();

            TournamentModes.Clear();
            foreach (var item in tournamentModeItems)
            {
                TournamentModes.Add(item);
            }

            // Selects the first mode, so SaveTournament has a type to read. First throws
            // InvalidOperationException if the service offered no known mode.
            SelectedTournamentTypeItem = TournamentModes.First();
        }
        #endregion
    }
}
