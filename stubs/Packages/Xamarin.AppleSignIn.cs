// Stand-in for the Xamarin.AppleSignIn package: only the account base class that Model/AppleAccountEx extends.
namespace Xamarin.AppleSignIn
{
    public class AppleAccount { }
}
