// Stand-in for the Plugin.InAppBilling package: no store here, so the user has bought nothing and a purchase
// does not go through. Only a test may put a purchase in TestPurchases, to stand for one made on the store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType { Subscription }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message) { }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        // Filled only by tests; the app itself never adds to it.
        public static List<InAppBillingPurchase> TestPurchases { get; } = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync() => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(TestPurchases.ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) =>
            Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException("No store on this device: the purchase of " + productId + " did not go through."));
    }
}
