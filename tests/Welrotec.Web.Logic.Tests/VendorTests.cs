/*
 * Exercises the vendors service in admin requests: the lifecycle with history, case-insensitive
 * name checks, and related purchases and contracts. It also covers how a save merges with an edit
 * made by someone else. Pending contract links are passed as ListChanges and only affect the lists
 * they are given to. The final test needs no request. It checks which vendor rights each privilege
 * level grants, through the imported Granted helper.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;
using static Welrotec.Web.Logic.Tests.AccessRightTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class VendorTests
    {
        [Fact]
        public void VendorsAreCreatedEditedListedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                VendorEditModel vendor = vendors.GetEmptyVendorForEdit();
                vendor.Name = "Vendor Tests Ltd";
                vendor.City = "Leeds";
                vendors.SaveVendor(vendor);

                VendorEditModel loaded = vendors.GetVendorForEdit(vendor.VendorId);
                loaded.City = "York";
                vendors.SaveVendor(loaded);

                Assert.Equal("York", vendors.GetVendorForEdit(vendor.VendorId).City);
                // A lowercase fragment of the name finds the vendor, so the search ignores case
                // and matches parts of the name.
                Assert.Contains(vendors.SearchVendors("tests ltd"), v => v.VendorID == vendor.VendorId);
                Assert.Contains(vendors.SearchPublishers("Vendor Tests"), v => v.Name == "Vendor Tests Ltd");
                // A null filter lists every supplier, this vendor included.
                Assert.Contains(vendors.SearchSuppliers(null), v => v.VendorID == vendor.VendorId);
                // No ordering is applied, so the history is expected to arrive oldest first.
                Assert.Equal(new[] { "Created", "Updated" }, vendors.GetVendorHistory(vendor.VendorId).Select(h => h.Action));
                Assert.Empty(vendors.GetVendorPurchases(vendor.VendorId, new ListChanges<int>()));
                Assert.Empty(vendors.GetVendorAssets(vendor.VendorId, new ListChanges<int>()));
                Assert.Empty(vendors.GetVendorContracts(vendor.VendorId, new ListChanges<int>()));

                vendors.DeleteVendors(new[] { vendor.VendorId });

                Assert.DoesNotContain(vendors.GetAllVendors(), v => v.VendorID == vendor.VendorId);
            }
        }

        [Fact]
        public void AVendorNameIsReportedWhereAnotherVendorHasIt()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                VendorEditModel vendor = vendors.GetEmptyVendorForEdit();
                vendor.Name = "Unique Name Vendor";
                vendors.SaveVendor(vendor);

                // The check ignores case. The ID argument names a vendor to leave out, so 0 leaves
                // out none.
                Assert.True(vendors.IsVendorNameExists("UNIQUE NAME VENDOR", 0));
                // Passing the vendor's own ID means its own name does not count as taken.
                Assert.False(vendors.IsVendorNameExists("Unique Name Vendor", vendor.VendorId));
                Assert.False(vendors.IsVendorNameExists("Another Name", 0));
            }
        }

        [Fact]
        public void RelatedRowsFollowTheVendorsEdits()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var purchase = new PurchaseOrder { PurchaseOrderNo = "PO-1" };
                var contract = new Contract { ContractNo = "C-1", ContractName = "Support" };
                session.Save(purchase);
                session.Save(contract);
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                VendorEditModel vendor = vendors.GetEmptyVendorForEdit();
                vendor.Name = "Related Rows Vendor";
                // The purchase is linked at save time through the vendor's pending additions.
                vendor.VendorPurchases.Added.Add(purchase.PurchaseOrderID);
                vendors.SaveVendor(vendor);

                var pendingContracts = new ListChanges<int>();
                pendingContracts.Added.Add(contract.ContractID);

                Assert.Equal("PO-1", vendors.GetVendorPurchases(vendor.VendorId).Single().PurchaseOrderNo);
                Assert.Equal("C-1", vendors.GetVendorContracts(vendor.VendorId, pendingContracts).Single().ContractNo);
                // The contract was never saved to the vendor, so it appears only while the pending
                // change is passed in.
                Assert.Empty(vendors.GetVendorContracts(vendor.VendorId, new ListChanges<int>()));
            }
        }

        [Fact]
        public void AnUpdateKeepsOthersChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                VendorEditModel vendor = vendors.GetEmptyVendorForEdit();
                vendor.Name = "Merge Vendor";
                vendor.City = "Leeds";
                vendors.SaveVendor(vendor);
                // Both copies are loaded before either is saved, so the second save starts from
                // stale data.
                VendorEditModel mine = vendors.GetVendorForEdit(vendor.VendorId);
                VendorEditModel theirs = vendors.GetVendorForEdit(vendor.VendorId);

                theirs.Email = "sales@merge.example";
                vendors.SaveVendor(theirs);
                mine.City = "York";
                // The later save writes only the City it changed. The Email saved in between
                // survives, and the Name stays as first saved.
                vendors.SaveVendor(mine);

                VendorEditModel saved = vendors.GetVendorForEdit(vendor.VendorId);
                Assert.Equal("York", saved.City);
                Assert.Equal("sales@merge.example", saved.Email);
                Assert.Equal("Merge Vendor", vendors.GetAllVendors().Single(v => v.VendorID == vendor.VendorId).Name);
            }
        }

        [Fact]
        public void EachVendorPrivilegeGrantsTheVendorFeaturesUpToItsLevel()
        {
            AccessRight vendorRight = new VendorAccessRight().GetAccessRight();

            // Read-only grants list and read. Write-public adds modify and create, and the private
            // level grants five rights in all.
            Assert.Equal(new[] { "CMVendors_list", "CMVendors_read" }, Granted(vendorRight, PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMVendors_list", "CMVendors_read", "CMVendors_modify", "CMVendors_create" }, Granted(vendorRight, PrivilegeType.WritePublic));
            Assert.Equal(5, Granted(vendorRight, PrivilegeType.Private).Length);
        }
    }
}
