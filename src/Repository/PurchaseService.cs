using System;
using System.Linq;
using System.Threading.Tasks;
using AlsaNex.Common;
using Plugin.InAppBilling;

namespace AlsaNex.Repository
{
    public class PurchaseService : IPurchaseService
    {
        /// <summary>
        /// Returns null when the status is unknown. Once a value is cached in Settings, the store
        /// is never queried again by this method.
        /// </summary>
        public async Task<bool?> IsActivePremiumSubscriber()
        {
            // check are there cached results
            if (Settings.Default.IsPremiumUser.HasValue)
            {
                return Settings.Default.IsPremiumUser.Value;
            }

            var billing = CrossInAppBilling.Current;
            
            try
            {
                // Connecting to In-app billing service
                var connected = await billing.ConnectAsync ();
                if (!connected) return null;

                //check purchases
                var purchases = await billing.GetPurchasesAsync (ItemType.Subscription);

                // Only this product id counts as premium; it must match the id bought in
                // BuyPremiumSubscriptionAsync.
                if (purchases.Any(item => item.ProductId == "1YearPremium"))
                {
                    // premium subscription active
                    Settings.Default.IsPremiumUser = true;
                }
                else
                {
                    // no active subscription
                    Settings.Default.IsPremiumUser = false;

                }
                
            }
            catch (Exception)
            {
            }
            finally
            {
                // Disconnect, it is okay if we never connected
                await billing.DisconnectAsync ();
            }
                
            // If the query threw before caching, this is still null, so the next call tries the
            // store again.
            return Settings.Default.IsPremiumUser;
        }


        /// <summary>
        /// Only a confirmed subscriber returns early; a null (unknown) status still goes on to the
        /// purchase.
        /// </summary>
        public async Task BuyPremiumSubscriptionAsync()
        {
            // This check connects and disconnects on its own before the purchase connects again
            // below.
            var isActive = await IsActivePremiumSubscriber();
            if (isActive == true)
            {
                // already premium subscriber  
                return;
            }

            var billing = CrossInAppBilling.Current;

            // product id 
            var productId = "1YearPremium";

            try
            {
                // Connect
                var connected = await billing.ConnectAsync ();
                if (!connected) return;

                //purchase to start billing view controller
                var purchase = await billing.PurchaseAsync (productId, ItemType.Subscription);

                //possibility that a null came through.
                if(purchase == null) return;

            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // Disconnect, it is okay if we never connected
                await billing.DisconnectAsync ();
            }
        }
        


    }
}
