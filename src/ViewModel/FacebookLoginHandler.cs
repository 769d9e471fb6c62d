/*
 * Signs the user in with Facebook, asking for email and public profile read permission. Any
 * existing session is logged out first, so the login always starts from a logged-out state. On a
 * completed login, the new token goes into Settings, the LatestPageFaceBook flag is cleared and a
 * LoginCompleted message is sent through MessagingCenter; exceptions are only written to the
 * console.
 */
using System;
using System.Threading.Tasks;
using AlsaNex.Common;
using AlsaNex.ViewModel.Base;
using Plugin.FacebookClient;
using Xamarin.Forms;

namespace AlsaNex.ViewModel
{
    public class FacebookLoginHandler : BindableViewModel, IFacebookLoginHandler
    {
        public async Task LoginFacebookAsync()
        {
            try
            {
                var token = CrossFacebookClient.Current.ActiveToken;

                if(CrossFacebookClient.Current.IsLoggedIn)
                {
                    CrossFacebookClient.Current.Logout();
                }

                var res = await CrossFacebookClient.Current.LoginAsync(new string[] { "email", "public_profile" }, FacebookPermissionType.Read);

                // Canceled or failed logins send no message and leave the settings unchanged.
                if (res.Status == FacebookActionStatus.Completed)
                {
                    Settings.Default.ShortLivedFacebookAccessToken = CrossFacebookClient.Current.ActiveToken;
                    Settings.Default.LatestPageFaceBook = false;

                    MessagingCenter.Send<FacebookLoginHandler>(this, "LoginCompleted");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }


        }
    }
}
