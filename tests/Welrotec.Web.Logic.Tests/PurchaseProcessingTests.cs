using System.Linq;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseProcessingTests
    {
        [Fact]
        public void PurchasesAreProcessedIntoALicence()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int licenseId = PurchaseTestData.NewLicense("Processed Into Licence");
                PurchaseEditModel first = PurchaseTestData.NewPurchase("PO-PROC-1", "Processing Item One", 3);
                PurchaseEditModel second = PurchaseTestData.NewPurchase("PO-PROC-1", "Processing Item Two", 2);
                int[] ids = { first.PurchaseOrderDetailID, second.PurchaseOrderDetailID };

                EntitlementTransactionBuilderModel builder = purchases.GetEntitlementDetails(ids, 2, new[] { licenseId });
                Assert.Equal(new[] { 3, 2 }, builder.Purchases.OrderBy(p => p.PurchaseOrderDetailID).Select(p => p.Adjustment));
                builder.LicensesToId = licenseId;
                builder.DestLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Selected;

                int[] recommendationIds, transactionIds;
                int createdLicenseId;
                Assert.True(purchases.ProcessEntitlementTransactions(builder, out recommendationIds, out transactionIds, out createdLicenseId));

                Assert.Equal(2, transactionIds.Length);
                Assert.Equal(new[] { 3, 2 }, purchases.GetProcessedPurchases().Where(p => ids.Contains(p.PurchaseOrderDetailID)).OrderBy(p => p.PurchaseOrderDetailID).Select(p => p.Quantity));
                Assert.Equal(5, purchases.SearchForLicenses("Processed Into Licence").Single().Purchased);
                Assert.Equal(ids, purchases.GetPurchaseOrderDetailIDsFromEntitlementTransactionIDs(transactionIds).OrderBy(i => i));
            }
        }
    }
}
