/*
 * Builds three purchases across two orders, links one to a licence and defers another. It then
 * checks how the purchase service sorts them into its lists and what its searches return. Every
 * count and order filters on the PO-LIST- prefix or the Listed description, so other rows in the
 * store do not affect the results.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseListTests
    {
        [Fact]
        public void PurchasesAreListedByStateAndSearched()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int licenseId = PurchaseTestData.NewLicense("Listed Purchase Licence");
                PurchaseEditModel processed = PurchaseTestData.NewPurchase("PO-LIST-1", "Listed Processed Item", 4);
                PurchaseEditModel pending = PurchaseTestData.NewPurchase("PO-LIST-1", "Listed Pending Item", 2);
                PurchaseEditModel deferred = PurchaseTestData.NewPurchase("PO-LIST-2", "Listed Deferred Item", 1);
                // Linking a licence with entitlement 4 is what takes this purchase out of the
                // unidentified and pending lists and puts it in the processed list with quantity
                // 4.
                PurchaseEditModel linked = purchases.GetPurchaseForEdit(processed.PurchaseOrderDetailID);
                linked.Licenses.Added.Add(new PurchaseLicenseEditModel { LicenseID = licenseId, Entitlement = 4 });
                purchases.SavePurchase(linked);
                purchases.DeferPurchases(new[] { deferred.PurchaseOrderDetailID });

                Assert.Equal(3, purchases.GetAllPurchases().Count(p => p.PurchaseOrderNo.StartsWith("PO-LIST-")));
                // Key 1 is the item status NewPurchase gives every purchase, so all three count.
                // Neither linking nor deferring changes that.
                Assert.Equal(3, purchases.GetAllPurchasesByStatus(1).Count(p => p.PurchaseOrderNo.StartsWith("PO-LIST-")));
                // Unidentified holds both the pending and the deferred line, and the expected
                // array fixes their order: pending first, then deferred, which is also their
                // creation order.
                Assert.Equal(new[] { pending.PurchaseOrderDetailID, deferred.PurchaseOrderDetailID },
                    purchases.GetUnidentifiedPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PO-LIST-")).Select(p => p.PurchaseOrderDetailID));
                Assert.Equal(4, purchases.GetProcessedPurchases().Single(p => p.PurchaseOrderDetailID == processed.PurchaseOrderDetailID).Quantity);
                Assert.Contains(purchases.GetAllPendingPurchases(), p => p.PurchaseOrderDetailID == pending.PurchaseOrderDetailID);
                Assert.DoesNotContain(purchases.GetAllPendingPurchases(), p => p.PurchaseOrderDetailID == processed.PurchaseOrderDetailID);
                Assert.Equal(deferred.PurchaseOrderDetailID, purchases.GetAllDeferredPurchases().Single(p => p.ItemDescription.StartsWith("Listed ")).PurchaseOrderDetailID);
                // The search text is lower case yet matches the pending line's description, and
                // the whole result must be that one line.
                Assert.Equal(new[] { pending.PurchaseOrderDetailID }, purchases.SearchForPurchases("listed pending").Select(p => p.PurchaseOrderDetailID));
                Assert.Equal(licenseId, purchases.SearchForLicenses("Listed Purchase Licence").Single().SoftwareLicenseID);
            }
        }
    }
}
