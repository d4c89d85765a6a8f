/*
 * Runs the recommendation cycle for two purchases of one order: recalculate, accept into a
 * licence, roll back by entitlement transaction, then schedule a recalculation. Only the line
 * described with the licence's own name is expected to get a recommendation.
 */
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseRecommendationTests
    {
        [Fact]
        public void RecommendationsAreRecalculatedAcceptedAndRolledBack()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int licenseId = PurchaseTestData.NewLicense("Recommended Licence");
                PurchaseEditModel matching = PurchaseTestData.NewPurchase("PO-REC-1", "Recommended Licence", 4);
                PurchaseEditModel unmatched = PurchaseTestData.NewPurchase("PO-REC-1", "Nothing Like It", 1);
                int[] ids = { matching.PurchaseOrderDetailID, unmatched.PurchaseOrderDetailID };

                // PurchaseCount 2 counts both ids, and RecommendedCount 1 counts only the matching
                // line.
                var summary = purchases.RecalculatePurchaseRecommendations(ids);
                Assert.Equal(2, summary.PurchaseCount);
                Assert.Equal(1, summary.RecommendedCount);
                Assert.Equal(licenseId, purchases.GetAllPendingPurchases().Single(p => p.PurchaseOrderDetailID == matching.PurchaseOrderDetailID).RecommendedLicenseID);
                Assert.Equal(licenseId, purchases.GetToLicenseList(new[] { matching.PurchaseOrderDetailID }).Single().SoftwareLicenseID);

                // Accepting adds the matching line's quantity 4 to the licence's Purchased count.
                // Rolling back by its transaction id brings that count back to 0.
                Assert.Equal(1, purchases.AcceptPurchaseLicenseRecommendation(ids).SuccessCount);
                Assert.Equal(4, purchases.SearchForLicenses("Recommended Licence").Single().Purchased);

                int transactionId = purchases.GetProcessedPurchases().Single(p => p.PurchaseOrderDetailID == matching.PurchaseOrderDetailID).EntitlementTransactionID;
                Assert.Equal(1, purchases.RollbackPurchaseLicenseRecommendationByEntitlementTransactionID(new[] { transactionId }).SuccessCount);
                Assert.Equal(0, purchases.SearchForLicenses("Recommended Licence").Single().Purchased);

                // After a recalculation is scheduled, one is reported as pending and the matching
                // line no longer carries a recommended licence.
                purchases.RecalculateScheduledPurchases(ids);
                Assert.True(purchases.HasPendingRecommendationsRecalculation());
                Assert.Null(purchases.GetAllPendingPurchases().Single(p => p.PurchaseOrderDetailID == matching.PurchaseOrderDetailID).RecommendedLicenseID);
            }
        }
    }
}
