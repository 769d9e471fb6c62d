/*
 * Uses SearchUserViewModel and PurchaseService directly, without a page. Setting the search term
 * fills SearchResultList in the background, so the test polls for it. Each premium check starts
 * with IsPremiumUser set to null, so the service must decide anew.
 */
using System;
using System.Linq;
using System.Threading;
using AlsaNex.Common;
using AlsaNex.Repository;
using AlsaNex.ViewModel;
using Plugin.InAppBilling;
using Xunit;

namespace AlsaNex.Tests
{
    /// <summary>The public classes without a page: user search against Backend, premium through the billing stand-in.</summary>
    [Collection("App")]
    public class SearchAndPremiumTests
    {
        readonly AppFixture app;

        public SearchAndPremiumTests(AppFixture app) => this.app = app;

        [Fact]
        public void SearchTermFromThreeCharactersFillsTheResults()
        {
            // A random first name makes exactly one user match the five-letter prefix.
            var first = "Q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            app.NewUser(first, "Lind");
            app.LogIn(app.NewUser());

            var search = new SearchUserViewModel { SearchTerm = first.Substring(0, 2) };
            // Two letters must not fill the list, even after half a second.
            Thread.Sleep(500);
            Assert.Null(search.SearchResultList);
            search.SearchTerm = first.Substring(0, 5);
            Assert.True(SpinWait.SpinUntil(() => search.SearchResultList != null, 5000));
            Assert.Equal(first + " Lind", search.SearchResultList.Single().Nickname);
        }

        [Fact]
        public async System.Threading.Tasks.Task OnlyAStorePurchaseMakesAPremiumSubscriber()
        {
            var purchases = new PurchaseService();
            Settings.Default.IsPremiumUser = null;
            Assert.False(await purchases.IsActivePremiumSubscriber());

            // Buying alone does not make the user premium; only an entry with product id
            // 1YearPremium in TestPurchases does. The finally block empties that shared list and
            // the setting for later tests.
            await purchases.BuyPremiumSubscriptionAsync();
            Settings.Default.IsPremiumUser = null;
            Assert.False(await purchases.IsActivePremiumSubscriber());

            InAppBillingImplementation.TestPurchases.Add(new InAppBillingPurchase { ProductId = "1YearPremium" });
            try
            {
                Settings.Default.IsPremiumUser = null;
                Assert.True(await purchases.IsActivePremiumSubscriber());
            }
            finally
            {
                InAppBillingImplementation.TestPurchases.Clear();
                Settings.Default.IsPremiumUser = null;
            }
        }
    }
}
