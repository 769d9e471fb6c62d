/*
 * Contract for showing an interstitial advertisement for an ad unit id.
 */
namespace AlsaNex.Common.Abstraction
{
    public interface IAdmobInterstitial
    {
        void Show(string adUnit);

        
    }
}
