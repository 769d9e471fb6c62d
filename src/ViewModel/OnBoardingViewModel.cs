using System.Collections.ObjectModel;
using System.Windows.Input;
using AlsaNex.Localization;
using AlsaNex.Model;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    /// <summary>
    /// The welcome slides shown once after sign-up; closing sends "CloseOnBoarding", on which
    /// MasterView pops the modal page.
    /// </summary>
    public class OnBoardingViewModel : BindableViewModel
    {
        public OnBoardingViewModel()
        {
            ImageCollection = new ObservableCollection<RotatorModel>
            {
                new RotatorModel("fishchamp-logo-center.png", AppResources.OnBoardingSubHeadline)
            };
            CloseCommand = new Command(() => MessagingCenter.Send(this, "CloseOnBoarding"));
        }

        public ObservableCollection<RotatorModel> ImageCollection { get; }

        public ICommand CloseCommand { get; }
    }
}
