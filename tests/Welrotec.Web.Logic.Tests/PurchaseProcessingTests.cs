/*
 * Checks how purchases are processed into licences through the entitlement builder.
 * GetEntitlementDetails builds an EntitlementTransactionBuilderModel for a set of purchase detail
 * ids, and the test picks a destination on it. ProcessEntitlementTransactions then applies it and
 * returns the new recommendation, transaction and licence ids through out parameters. The results
 * are read back through the processed list and the licence search. The cases cover two lines going
 * into a chosen licence, quantities adding to a licence's Purchased count, and a SKU whose licence
 * leads to a new licence being created.
 */
using System.Linq;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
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

                // Each purchase's adjustment starts at its quantity, 3 and 2. The adjustments are
                // ordered by detail id so the check does not depend on the builder's order.
                EntitlementTransactionBuilderModel builder = purchases.GetEntitlementDetails(ids, 2, new[] { licenseId });
                Assert.Equal(new[] { 3, 2 }, builder.Purchases.OrderBy(p => p.PurchaseOrderDetailID).Select(p => p.Adjustment));
                builder.LicensesToId = licenseId;
                builder.DestLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Selected;

                int[] recommendationIds, transactionIds;
                int createdLicenseId;
                Assert.True(purchases.ProcessEntitlementTransactions(builder, out recommendationIds, out transactionIds, out createdLicenseId));

                // The two lines give two transactions. The processed list then shows each line's
                // full quantity, 3 and 2, and the transactions map back to the same detail ids.
                Assert.Equal(2, transactionIds.Length);
                Assert.Equal(new[] { 3, 2 }, purchases.GetProcessedPurchases().Where(p => ids.Contains(p.PurchaseOrderDetailID)).OrderBy(p => p.PurchaseOrderDetailID).Select(p => p.Quantity));
                Assert.Equal(ids, purchases.GetPurchaseOrderDetailIDsFromEntitlementTransactionIDs(transactionIds).OrderBy(i => i));
            }
        }

        /// <summary>
        /// Worked sum: the earlier purchase links the licence with entitlement 4, so Purchased
        /// starts at 4. Processing the later purchase of quantity 3 into it raises this to 7.
        /// </summary>
        [Fact]
        public void ProcessingAPurchaseAddsItsQuantityToTheLicenceItIsProcessedInto()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int licenseId = PurchaseTestData.NewLicense("Adding Licence");
                PurchaseEditModel earlier = PurchaseTestData.NewPurchase("PO-ADD-1", "Adding Earlier", 4);
                PurchaseEditModel linked = purchases.GetPurchaseForEdit(earlier.PurchaseOrderDetailID);
                linked.Licenses.Added.Add(new PurchaseLicenseEditModel { LicenseID = licenseId, Entitlement = 4 });
                purchases.SavePurchase(linked);
                // Creating the later purchase does not touch the licence, so Purchased stays 4
                // until that purchase is processed.
                PurchaseEditModel later = PurchaseTestData.NewPurchase("PO-ADD-2", "Adding Later", 3);
                Assert.Equal(4, purchases.SearchForLicenses("Adding Licence").Single().Purchased);

                EntitlementTransactionBuilderModel builder = purchases.GetEntitlementDetails(new[] { later.PurchaseOrderDetailID }, PurchaseOrderDetailType.Software, new[] { licenseId });
                builder.LicensesToId = licenseId;
                // Unlike the first test, DestLicenseSelectOptions is left as GetEntitlementDetails
                // set it, and only LicensesToId is chosen.
                int[] recommendationIds, transactionIds;
                int createdLicenseId;
                purchases.ProcessEntitlementTransactions(builder, out recommendationIds, out transactionIds, out createdLicenseId);

                Assert.Equal(7, purchases.SearchForLicenses("Adding Licence").Single().Purchased);
            }
        }

        [Fact]
        public void ASkuPurchaseOfALicenceTypeThatTheProductsLicenceRefusesMakesAnInstallationLicence()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The definition's licence type differs from the type 1 that the created licence
                // is expected to have, and the Install-type SKU below points at this definition.
                var definition = new SoftwareLicenseDefinition
                {
                    LicenseDefinition = XmlDefinitionHelper.Encrypt("<definitions><license name=\"Refused PVU Licence\" publisher=\"IBM\" licenseType=\"24\" /></definitions>")
                };
                session.Save(definition);
                var sku = new SoftwareSku { SKU = "SKU-PVU-1", SoftwareSkuTypeID = SoftwareSkuType.Install, SoftwareLicenseDefinitionID = definition.SoftwareLicenseDefinitionID };
                session.Save(sku);
                PurchaseEditModel first = PurchaseTestData.NewPurchase("PO-PVU-1", "PVU Item One", 2);
                PurchaseEditModel second = PurchaseTestData.NewPurchase("PO-PVU-1", "PVU Item Two", 1);
                // Each purchase is reloaded and saved with the SKU, so both lines carry it before
                // the builder is built.
                foreach (PurchaseEditModel purchase in new[] { first, second })
                {
                    PurchaseEditModel loaded = purchases.GetPurchaseForEdit(purchase.PurchaseOrderDetailID);
                    loaded.SKUDetails.SKU = "SKU-PVU-1";
                    purchases.SavePurchase(loaded);
                }
                int[] ids = { first.PurchaseOrderDetailID, second.PurchaseOrderDetailID };

                // No licence ids are passed. The builder already records a failover message under
                // the SKU's id before anything is processed.
                EntitlementTransactionBuilderModel builder = purchases.GetEntitlementDetails(ids, PurchaseOrderDetailType.Software, null);
                Assert.True(builder.skuLicenseFailoverMessages.ContainsKey(sku.SoftwareSkuID));
                builder.DestLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.CreateNew;
                // CreateNew together with the SKU key and text makes processing create a new
                // licence from that SKU, whose id comes back in createdLicenseId.
                builder.SKUs = new StringWithKey<int>(sku.SoftwareSkuID, "SKU-PVU-1");

                int[] recommendationIds, transactionIds;
                int createdLicenseId;
                purchases.ProcessEntitlementTransactions(builder, out recommendationIds, out transactionIds, out createdLicenseId);

                LicenseSearchModel created = purchases.SearchForLicenses("Refused PVU Licence").Single();
                Assert.Equal(createdLicenseId, created.SoftwareLicenseID);
                // The new licence has type 1, the same key NewLicense uses, and Purchased 3 is the
                // sum of the two quantities, 2 and 1.
                Assert.Equal(1, created.Type);
                Assert.Equal(3, created.Purchased);
            }
        }
    }
}
