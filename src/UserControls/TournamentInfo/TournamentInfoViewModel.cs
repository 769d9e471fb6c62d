/*
 * Holds a tournament's description and rules text, plus a start and end date and time chosen
 * through four dialogs. It exposes display strings, box heights and combined date-time values for
 * binding. Each setter raises change notifications for its own property and for any derived
 * property that reads the same field, so bound views refresh the formatted text and heights
 * together. The four commands only set a dialog flag to true.
 */
using System;
using System.Windows.Input;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.UserControls.TournamentInfo
{
    public class TournamentInfoViewModel : BindableViewModel
    {
        private string _tournamentInformation;
        private string _tournamentRules;
        private bool _showStartDateDialog;
        private bool _showStartTimeDialog;
        private bool _showEndDateDialog;
        private bool _showEndTimeDialog;
        /// <summary>
        /// Dates are nullable, so an unchosen date is null. Times are not, so the text properties
        /// treat TimeSpan.Zero as unchosen.
        /// </summary>
        private DateTime? _selectedStartDate;
        private TimeSpan _selectedStartTime;
        private DateTime? _selectedEndDate;
        private TimeSpan _selectedEndTime;
        private ICommand _showStartDateCommand;
        private ICommand _showStartTimeCommand;
        private ICommand _showEndDateCommand;
        private ICommand _showEndTimeCommand;

        public string TournamentInformation
        {
            get => _tournamentInformation;
            set
            {
                // Text longer than 4000 characters is dropped silently: the field keeps its old
                // value and no notification is raised. Null passes, since a null length never
                // compares greater.
                if (value?.Length > 4000) return;
                _tournamentInformation = value;
                OnPropertyChanged(nameof(TournamentInformation));
                // HeightInformationBox reads this text, so it is notified here. Without this, the
                // box would not resize when the text becomes empty or non-empty.
                OnPropertyChanged(nameof(HeightInformationBox));
            }
        }

        public string TournamentRules
        {
            get => _tournamentRules;
            set
            {
                if (value?.Length > 4000) return;
                _tournamentRules = value;
                OnPropertyChanged(nameof(TournamentRules));
                // The rules box height depends on this text, as with the information box.
                OnPropertyChanged(nameof(HeightRulesBox));
            }
        }

        public bool ShowStartDateDialog
        {
            get => _showStartDateDialog;
            set
            {
                _showStartDateDialog = value;
                OnPropertyChanged(nameof(ShowStartDateDialog));
            }
        }

        public bool ShowStartTimeDialog
        {
            get => _showStartTimeDialog;
            set
            {
                _showStartTimeDialog = value;
                OnPropertyChanged(nameof(ShowStartTimeDialog));
            }
        }

        public bool ShowEndDateDialog
        {
            get => _showEndDateDialog;
            set
            {
                _showEndDateDialog = value;
                OnPropertyChanged(nameof(ShowEndDateDialog));
            }
        }

        public bool ShowEndTimeDialog
        {
            get => _showEndTimeDialog;
            set
            {
                _showEndTimeDialog = value;
                OnPropertyChanged(nameof(ShowEndTimeDialog));
            }
        }

        public DateTime? SelectedStartDate
        {
            get => _selectedStartDate;

            set
            {
                _selectedStartDate = value;
                OnPropertyChanged(nameof(SelectedStartDate));
                OnPropertyChanged(nameof(SelectedStartDateText));
            }
        }

        public TimeSpan SelectedStartTime
        {
            get => _selectedStartTime;
            set
            {
                _selectedStartTime = value;
                OnPropertyChanged(nameof(SelectedStartTime));
                OnPropertyChanged(nameof(SelectedStartTimeText));
            }
        }

        /// <summary>
        /// Only the date part is shown, formatted by the current culture; with no date chosen the
        /// text is "-".
        /// </summary>
        public string SelectedStartDateText => _selectedStartDate.HasValue ? _selectedStartDate.Value.Date.ToShortDateString() : "-";

        /// <summary>
        /// Midnight equals TimeSpan.Zero and shows "-", the same as an unchosen time. Other values
        /// print as hours and minutes, e.g. 9h30m gives "09:30".
        /// </summary>
        public string SelectedStartTimeText => _selectedStartTime == TimeSpan.Zero ? "-" : _selectedStartTime.ToString(@"hh\:mm");

        public DateTime? SelectedEndDate
        {
            get => _selectedEndDate;

            set
            {
                _selectedEndDate = value;
                OnPropertyChanged(nameof(SelectedEndDate));
                OnPropertyChanged(nameof(SelectedEndDateText));
            }
        }

        public TimeSpan SelectedEndTime
        {
            get => _selectedEndTime;
            set
            {
                _selectedEndTime = value;
                OnPropertyChanged(nameof(SelectedEndTime));
                OnPropertyChanged(nameof(SelectedEndTimeText));
            }
        }

        public string SelectedEndDateText => _selectedEndDate.HasValue ? _selectedEndDate.Value.Date.ToShortDateString() : "-";

        /// <summary>
        /// Height for an empty text box: 15 on iOS, 45 on every other platform.
        /// </summary>
        public double ControlHeight => Device.RuntimePlatform == Device.iOS ? 15 : 45;

        /// <summary>
        /// When text is present this returns -1, which Xamarin.Forms treats as no requested height,
        /// so the box sizes to its content.
        /// </summary>
        public double HeightRulesBox => string.IsNullOrEmpty(TournamentRules) ? ControlHeight : -1;
        public double HeightInformationBox => string.IsNullOrEmpty(TournamentInformation) ? ControlHeight : -1;

        public string SelectedEndTimeText => _selectedEndTime == TimeSpan.Zero ? "-" : _selectedEndTime.ToString(@"hh\:mm");

        /// <summary>
        /// Adds the time to the chosen date, e.g. a date at midnight plus 14:30 gives 14:30 that
        /// day. The result is null whenever no date is chosen, whatever the time. Start and End
        /// raise no change notifications of their own.
        /// </summary>
        public DateTime? Start => _selectedStartDate?.Add(_selectedStartTime);

        public DateTime? End => SelectedEndDate?.Add(_selectedEndTime);

        /// <summary>
        /// Each command is built on first access and cached in its field, so every get returns the
        /// same instance.
        /// </summary>
        public ICommand ShowStartDateCommand =>
            _showStartDateCommand ?? (_showStartDateCommand = new Command(() => { ShowStartDateDialog = true; }));

        public ICommand ShowStartTimeCommand =>
            _showStartTimeCommand ?? (_showStartTimeCommand = new Command(() => { ShowStartTimeDialog = true; }));

        public ICommand ShowEndDateCommand =>
            _showEndDateCommand ?? (_showEndDateCommand = new Command(() => { ShowEndDateDialog = true; }));

        public ICommand ShowEndTimeCommand =>
            _showEndTimeCommand ?? (_showEndTimeCommand = new Command(() => { ShowEndTimeDialog = true; }));
    }
}
