// The stand-in phone platform (stubs/Host): the app's own platform interfaces, registered with DependencyService as
// a head registers them.
using System;
using System.Buffers.Text;
using System.Globalization;
using System.IO;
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

    // Sign in with Apple can't be had here: this phone's stand-in user "Apple User" signs in, one user across
    // sign-ins as a real Apple account is, by a code kept in the data folder (Backend keys the Apple user on it).
    class AppleSignIn : IAppleSignInService
    {
        public bool Callback(string url) => false;

        public Task<AppleAccountEx> SignInAsync() => Task.FromResult(new AppleAccountEx
        {
            AuthorizationCode = UserCode(), RawIdToken = Code(), Firstname = "Apple", Lastname = "User"
        });

        static string UserCode()
        {
            var file = Path.Combine(Platform.DataFolder, "apple-user");
            if (!File.Exists(file)) File.WriteAllText(file, Code());
            return File.ReadAllText(file);
        }

        static string Code() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(24));
    }
}
