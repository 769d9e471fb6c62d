/*
 * Holds two busy flags for view models and raises change notifications so bindings refresh,
 * including the derived EnableInput.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace AlsaNex.ViewModel.Base
{
    /// <summary>
    /// Base class for all view models
    /// </summary>
    public class BindableViewModel : INotifyPropertyChanged
    {
        public bool ShowIndicator
        {
            get => _showIndicator;
            set
            {
                _showIndicator = value;
                // Raised even when the value is unchanged; EnableInput follows because it is
                // computed from this flag and has no setter.
                OnPropertyChanged("ShowIndicator");
                OnPropertyChanged("EnableInput");
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("EnableInput");
            }
        }

        /// <summary>
        /// True only when both flags are false, e.g. IsBusy false and ShowIndicator true gives
        /// false.
        /// </summary>
        public bool EnableInput => !IsBusy && !ShowIndicator;

        public bool IsIos => Device.RuntimePlatform == Device.iOS;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool _showIndicator = false;
        bool _isBusy = false;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
