/*
 * Exercises the purchase edit round trip through the purchase service of the resolved logic and,
 * in the last test, through the edit persistence strategy directly. Each test resolves its
 * services inside a using block around WebHost.BeginRequest, which is given a user name and a set
 * of feature names. Purchases and licences are made through PurchaseTestData. They are then
 * loaded, changed, saved and reloaded to check what was stored. Deletion and read-only access are
 * checked at the end.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseEditTests
    {
        /// <summary>
        /// Walks one purchase through creation, loading, an edit that adds a licence and an asset,
        /// a reload, and deletion of both lines of its order. The feature names cover licence
        /// creation and purchase modification and deletion.
        /// </summary>
        [Fact]
        public void APurchaseIsCreatedLoadedUpdatedWithItsLicencesAndAssetsAndDeleted()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify", "CMPurchaseOrders_delete"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int licenseId = PurchaseTestData.NewLicense("Edit Purchase Licence");
                // The raw session saves the asset directly so its AssetID is known before it is
                // linked, and it is read again later to check the stored ExpiryDateNullable.
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var asset = new Asset { ShortDescription = "Edit Purchase Laptop" };
                session.Save(asset);

                // Both lines share order number PO-EDIT-1, so the later asserts expect them under
                // one purchase order with a line count of 2.
                PurchaseEditModel first = PurchaseTestData.NewPurchase("PO-EDIT-1", "Edit Purchase Item", 5);
                PurchaseEditModel second = PurchaseTestData.NewPurchase("PO-EDIT-1", "Edit Purchase Second Item", 2);

                // Edits go through a freshly loaded model rather than the one NewPurchase
                // returned, so the added licence and asset below are the only list changes this
                // save carries.
                PurchaseEditModel loaded = purchases.GetPurchaseForEdit(first.PurchaseOrderDetailID);
                loaded.Comments = "Checked";
                loaded.Licenses.Added.Add(new PurchaseLicenseEditModel { LicenseID = licenseId, Entitlement = 5 });
                loaded.Assets.Added.Add(asset.AssetID);
                // One save is expected to store the comment, the licence link with entitlement 5
                // and the asset link, as the reload below checks.
                purchases.SavePurchase(loaded);

                PurchaseEditModel reloaded = purchases.GetPurchaseForEdit(first.PurchaseOrderDetailID);
                Assert.Equal("Checked", reloaded.Comments);
                // None of the three dates was ever set, and a new DateTime? array of length 3
                // holds only nulls, so all three must come back null.
                Assert.Equal(new DateTime?[3], new[] { reloaded.AgreementDate, reloaded.ExpiryDate, reloaded.InvoiceDate });
                // The stored entity is read through the session as well, so the null expiry is
                // checked in the store and not only on the model.
                Assert.Null(session.GetObjectByKey<PurchaseOrderDetail>(first.PurchaseOrderDetailID).ExpiryDateNullable);
                Assert.Equal(2, reloaded.PurchaseOrder.LineItemCount);
                Assert.Equal(reloaded.PurchaseOrder.PurchaseOrderID, purchases.GetPurchaseForEdit(second.PurchaseOrderDetailID).PurchaseOrder.PurchaseOrderID);
                // GetRelatedLicenses gets null for its second argument, while GetRelatedAssets
                // below gets an empty ListChanges. Both are expected to return the links that were
                // just saved.
                Assert.Equal(5, purchases.GetRelatedLicenses(first.PurchaseOrderDetailID, null).Single(l => l.LicenseID == licenseId).Entitlement);
                Assert.Equal(asset.AssetID, purchases.GetRelatedAssets(first.PurchaseOrderDetailID, new ListChanges<int>()).Single().AssetID);
                // The history must hold a Comments entry with the new value, so saving records
                // changes property by property.
                Assert.Contains(purchases.GetPurchaseHistory(first.PurchaseOrderDetailID), h => h.PropertyName == "Comments" && h.NewValue == "Checked");
                Assert.Equal(2, purchases.GetNewPurchaseForPO(reloaded.PurchaseOrder.PurchaseOrderID).PurchaseOrder.LineItemCount);

                // DeletePurchases returns how many it removed, here 2 for both lines of the order.
                // Afterwards the licence links of the deleted line are gone as well.
                Assert.Equal(2, purchases.DeletePurchases(new[] { first.PurchaseOrderDetailID, second.PurchaseOrderDetailID }));
                Assert.DoesNotContain(purchases.GetAllPurchases(), p => p.PurchaseOrderDetailID == first.PurchaseOrderDetailID);
                Assert.Empty(purchases.GetRelatedLicenses(first.PurchaseOrderDetailID, null));
            }
        }

        /// <summary>
        /// A purchase is created with create rights in one request. A second request is then opened
        /// as a user holding only the read feature.
        /// </summary>
        [Fact]
        public void AnOperatorWhoMayOnlyReadPurchasesCanNotChangeOrDeleteThem()
        {
            // Declared outside the first using so the id survives into the second request.
            int id;
            using (WebHost.BeginRequest("admin", "CMPurchaseOrders_create"))
            {
                id = PurchaseTestData.NewPurchase("PO-READ-1", "Read Only Item", 1).PurchaseOrderDetailID;
            }
            using (WebHost.BeginRequest("reader", "CMPurchaseOrders_read"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                PurchaseEditModel purchase = purchases.GetPurchaseForEdit(id);
                Assert.True(purchase.IsReadOnly);
                purchase.Comments = "Not mine to change";
                // Saving is refused with an exception, while DeletePurchases reports 0 deleted
                // instead of throwing. The reload then shows the comment never reached the store.
                Assert.Throws<UnauthorizedAccessException>(() => purchases.SavePurchase(purchase));
                Assert.Equal(0, purchases.DeletePurchases(new[] { id }));
                Assert.Null(purchases.GetPurchaseForEdit(id).Comments);
            }
        }

        /// <summary>
        /// Two models loaded from the same stored state each change a different property. The
        /// second save must not overwrite the comment from the first save with its stale copy.
        /// </summary>
        [Fact]
        public void AnUpdateKeepsAnotherOperatorsChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin", "CMPurchaseOrders_modify"))
            {
                var strategy = WebHost.Resolve<PurchaseEditPersistenceStrategy>();
                PurchaseEditModel purchase = PurchaseTestData.NewPurchase("PO-MERGE-1", "Merge Item", 3);

                // Both loads happen before either save, so mine still holds the old Comments when
                // it is saved last.
                PurchaseEditModel mine = strategy.Load(purchase.PurchaseOrderDetailID);
                PurchaseEditModel theirs = strategy.Load(purchase.PurchaseOrderDetailID);
                theirs.Comments = "Their comment";
                strategy.Save(theirs);
                mine.Description = "Merge Item Renamed";
                strategy.Save(mine);

                PurchaseEditModel stored = strategy.Load(purchase.PurchaseOrderDetailID);
                Assert.Equal("Merge Item Renamed", stored.Description);
                Assert.Equal("Their comment", stored.Comments);
            }
        }
    }
}
