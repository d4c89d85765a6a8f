/*
 * Checks purchase handling inside a simulated request holding the purchase order modify right. It
 * covers transferring purchases onto an existing or a new order, looking SKUs up, and moving
 * purchases between pending and deferred. Purchases are created through PurchaseTestData and SKUs
 * through the XPO session, and results are filtered by the order numbers and IDs each test uses.
 */
using System.Linq;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseDeferAndSkuTests
    {
        [Fact]
        public void APurchaseIsTransferredToItsOrderAndItsSkuIsLookedUp()
        {
            using (WebHost.BeginRequest("admin", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var sku = new SoftwareSku
                {
                    SKU = "SKU-LOOKUP-1",
                    SoftwareSkuTypeID = SoftwareSkuType.Subscription,
                    SKUDefinition = XmlDefinitionHelper.Encrypt("<definitions><sku description=\"Lookup Suite\" licenseCount=\"10\" pool=\"Applications\" /></definitions>")
                };
                session.Save(sku);
                // A second SKU with no definition, used only to check the lookups by SKU text and
                // by ID.
                session.Save(new SoftwareSku { SKU = "SKU-LOOKUP-2", SoftwareSkuTypeID = SoftwareSkuType.Install });
                // An existing line on order PO-TRANSFER-1, taking sequence 1.
                PurchaseEditModel existing = PurchaseTestData.NewPurchase("PO-TRANSFER-1", "Transfer Existing", 1);

                PurchaseEditModel transferred = purchases.GetEmptyPurchaseForEdit();
                transferred.PurchaseOrder.PurchaseOrderNumber = "PO-TRANSFER-1";
                transferred.Description = "Transferred Item";
                transferred.PurchaseQuantity = 3;
                transferred.SKUDetails.SKU = "SKU-LOOKUP-1";
                // The order number matches the existing order, so this line joins it as sequence
                // 2.
                purchases.TransferPurchase(transferred);
                PurchaseEditModel elsewhere = purchases.GetEmptyPurchaseForEdit();
                elsewhere.PurchaseOrder.PurchaseOrderNumber = "PO-TRANSFER-2";
                elsewhere.Description = "Transferred To New Order";
                // No order has this number yet, so this line starts a new order at sequence 1.
                purchases.TransferPurchase(elsewhere);

                // Sorting by detail ID gives creation order: the existing line, then the two
                // transferred ones.
                var lines = purchases.GetAllPurchases().Where(p => p.PurchaseOrderNo.StartsWith("PO-TRANSFER-")).OrderBy(p => p.PurchaseOrderDetailID).ToList();
                Assert.Equal(new[] { "Transfer Existing", "Transferred Item", "Transferred To New Order" }, lines.Select(p => p.ItemDescription));
                Assert.Equal(new[] { 1, 2, 1 }, lines.Select(p => purchases.GetPurchaseForEdit(p.PurchaseOrderDetailID).SequenceNumber));
                Assert.Equal(existing.PurchaseOrderDetailID, lines[0].PurchaseOrderDetailID);

                PurchaseSKUDetailsModel details = purchases.GetSKUDetails("SKU-LOOKUP-1");
                Assert.Equal(SkuStatus.ExistingSKU, details.SKUStatus);
                Assert.Equal("Lookup Suite", details.Description);
                // Quantity comes from the definition's licenseCount of 10, not from any purchase.
                Assert.Equal(10, details.Quantity);
                Assert.Equal(PurchaseOrderDetailType.Subscription, details.PurchaseTypeID);
                // An unknown SKU gives a details model with NoSKU status rather than null.
                Assert.Equal(SkuStatus.NoSKU, purchases.GetSKUDetails("SKU-NOT-THERE").SKUStatus);
                Assert.Equal(sku.SoftwareSkuID, purchases.GetSoftwareSku("SKU-LOOKUP-1").SoftwareSkuID);
                Assert.Equal("SKU-LOOKUP-2", purchases.GetSoftwareSkuByID(purchases.GetSoftwareSku("SKU-LOOKUP-2").SoftwareSkuID).SKU);
            }
        }

        [Fact]
        public void DeferringMovesAPurchaseFromPendingToDeferredAndBack()
        {
            using (WebHost.BeginRequest("admin", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                PurchaseEditModel first = PurchaseTestData.NewPurchase("PO-DEFER-1", "Deferred One", 1);
                PurchaseEditModel second = PurchaseTestData.NewPurchase("PO-DEFER-1", "Deferred Two", 1);
                int[] ids = { first.PurchaseOrderDetailID, second.PurchaseOrderDetailID };

                // Both lines leave the pending list and appear among the deferred ones.
                purchases.DeferPurchases(ids);
                Assert.Equal(2, purchases.GetAllDeferredPurchases().Count(p => ids.Contains(p.PurchaseOrderDetailID)));
                Assert.DoesNotContain(purchases.GetAllPendingPurchases(), p => ids.Contains(p.PurchaseOrderDetailID));

                // Only the first line is moved back, so afterwards each list holds just one of the
                // two.
                purchases.MovePurchasesToPending(new[] { first.PurchaseOrderDetailID });
                Assert.Equal(new[] { first.PurchaseOrderDetailID }, purchases.GetAllPendingPurchases().Where(p => ids.Contains(p.PurchaseOrderDetailID)).Select(p => p.PurchaseOrderDetailID));
                Assert.Equal(new[] { second.PurchaseOrderDetailID }, purchases.GetAllDeferredPurchases().Where(p => ids.Contains(p.PurchaseOrderDetailID)).Select(p => p.PurchaseOrderDetailID));
            }
        }
    }
}
