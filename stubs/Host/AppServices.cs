// The stand-in phone platform (stubs/Host): the app's own platform interfaces, registered with DependencyService as
// a head registers them.
using System;
using System.Buffers.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AlsaNex.Common.Abstraction;
using AlsaNex.Common.Language;
using AlsaNex.Model;
using AlsaNex.Repository;
using Xamarin.Forms;

namespace AlsaNex.Host
{
    static class AppServices
    {
        public static void Register()
        {
            DependencyService.RegisterSingleton<ILocalize>(new Localize());
            DependencyService.RegisterSingleton<INotification>(new Notification());
            DependencyService.RegisterSingleton<IClearCookies>(new ClearCookies());
            DependencyService.RegisterSingleton<IAppleSignInService>(new AppleSignIn());
        }
    }

    // The phone's language is the culture .NET runs under.
    class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentCulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }

    // Push notifications: the push service can't be had here, so registering for it does nothing.
    class Notification : INotification
    {
        public Task InitializeAsync() => Task.CompletedTask;
        public void Initialize() { }
    }

    // There is no browser cookie store on this platform.
    class ClearCookies : IClearCookies
    {
        public void Clear() { }
    }

    // Sign in with Apple can't be had here: a stand-in user "Apple User" signs in with fresh one-time codes.
    class AppleSignIn : IAppleSignInService
    {
        public bool Callback(string url) => false;

        public Task<AppleAccountEx> SignInAsync() => Task.FromResult(new AppleAccountEx
        {
            AuthorizationCode = Code(), RawIdToken = Code(), Firstname = "Apple", Lastname = "User"
        });

        static string Code() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(24));
    }
}
