/*
 * Backs a modal Facebook login page. It exposes the OAuth dialog address, which asks for the
 * access token to come back directly in the redirect, an iOS platform flag and a command that
 * closes the modal.
 */
using System.Windows.Input;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Base;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{

    public class FacebookViewModel : BindableViewModel
    {
        private readonly INavigation _navigation;

        private readonly ICatchService _catchService;



        /// <summary>
        /// Leaves navigation and the service unset, so CancelCommand works only on an instance
        /// built with the INavigation constructor.
        /// </summary>
        public FacebookViewModel()
        {
        }
        public string FacebookLoginUri => "https://www.facebook.com/v11.0/dialog/oauth?client_id=YOUR_FACEBOOK_APP_ID&scope=public_profile,email&response_type=token&display=popup&redirect_uri=https://www.facebook.com/connect/login_success.html";

        public FacebookViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _catchService = new CatchService();
        }

        public bool IsIos => Device.RuntimePlatform == Device.iOS;

        private ICommand _cancelCommand;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () =>
                                             {
                                                 await _navigation.PopModalAsync();

                                             }));
    }



}
