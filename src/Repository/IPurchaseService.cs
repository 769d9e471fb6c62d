/*
 * Contract for buying a premium subscription and checking premium status as a three-state result.
 */
namespace AlsaNex.Repository
{
    using System.Threading.Tasks;


    public interface IPurchaseService
    {
        Task BuyPremiumSubscriptionAsync();

        Task<bool?> IsActivePremiumSubscriber();
    }
}
