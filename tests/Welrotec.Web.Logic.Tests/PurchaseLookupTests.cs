/*
 * Checks the lookups behind purchase editing: which licences an upgrade purchase may upgrade from,
 * what the drop-downs and lookup strategies offer, and which features each privilege level grants.
 * The upgrade test builds two versions of one title product, a licence definition that points at
 * the newer title, and an upgrade SKU. It then links one licence to the older title. Metadata
 * wraps a builder model in view data for the lookup strategies. Granted passes one privilege level
 * to AccessRightTestData and returns the feature names granted at that level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Purchases;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PurchaseLookupTests
    {
        /// <summary>
        /// Only the licence linked to the older title should be offered. The unrelated licence is
        /// bought on the same kind of base purchase, so the two differ only in the title link.
        /// </summary>
        [Fact]
        public void TheLicencesAnUpgradePurchaseCanUpgradeFromAreThoseOfTheOlderTitles()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Both titles share product 9140 and differ in version name and in version weight,
                // 1 against 2.
                SoftwareTitle older = Title(session, 9140, "Upgrade Suite", "1", 1);
                SoftwareTitle newer = Title(session, 9140, "Upgrade Suite", "2", 2);
                // The encrypted definition names the newer title as its primary application
                // through that title's ID string.
                var definition = new SoftwareLicenseDefinition
                {
                    LicenseDefinition = XmlDefinitionHelper.Encrypt("<definitions><license name=\"Upgrade Suite 2\" licenseType=\"1\" primaryApplication=\"" + newer.WelrotecID + "\" /></definitions>")
                };
                session.Save(definition);
                // An Upgrade-type SKU pointing at the definition ties any purchase with this SKU
                // to the newer title.
                session.Save(new SoftwareSku { SKU = "SKU-UPGRADE-2", SoftwareSkuTypeID = SoftwareSkuType.Upgrade, SoftwareLicenseDefinitionID = definition.SoftwareLicenseDefinitionID });

                int fromLicense = PurchaseTestData.NewLicense("Upgrade Suite 1 Licence");
                int otherLicense = PurchaseTestData.NewLicense("Upgrade Suite Unrelated Licence");
                session.Save(new SoftwareTitleLicense { SoftwareLicenseID = fromLicense, SoftwareTitleID = older.SoftwareTitleID });
                // Each licence gets its own saved base purchase on order PO-UPGRADE-BASE, so both
                // licences have been bought in the same way.
                foreach (int license in new[] { fromLicense, otherLicense })
                {
                    PurchaseEditModel bought = PurchaseTestData.NewPurchase("PO-UPGRADE-BASE", "Upgrade Suite base", 1);
                    bought.Licenses.Added.Add(new PurchaseLicenseEditModel { LicenseID = license, Entitlement = 1 });
                    purchases.SavePurchase(bought);
                }
                PurchaseEditModel upgrade = PurchaseTestData.NewPurchase("PO-UPGRADE-1", "Upgrade Suite 2 upgrade", 1);
                // Setting the SKU on the upgrade purchase is what connects it to the newer title
                // for the search below.
                upgrade.SKUDetails.SKU = "SKU-UPGRADE-2";
                purchases.SavePurchase(upgrade);

                // The detail id is passed as text. With the last argument true, the name match on
                // Upgrade Suite, which would fit both licences, is cut down to the older title's
                // licence alone.
                var found = purchases.SearchForLicenses("Upgrade Suite", upgrade.PurchaseOrderDetailID.ToString(), true).Select(l => l.SoftwareLicenseID);

                Assert.Equal(new[] { fromLicense }, found);
            }
        }

        [Fact]
        public void ThePurchaseDropDownsOfferWhatThePurchaseAndTheOperatorAllow()
        {
            using (WebHost.BeginRequest("admin", "CMPurchaseOrders_modify"))
            {
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                PurchaseEditModel purchase = purchases.GetEmptyPurchaseForEdit();
                // SetModelForEdit fills the ValueRange lists of the drop-downs that the asserts
                // then search.
                purchases.SetModelForEdit(purchase);
                Assert.Contains(purchase.ItemStatus.ValueRange, v => v.Value == "Received");
                Assert.Contains(purchase.Type.ValueRange, v => v.Value == "Subscription");

                var types = WebHost.Resolve<PurchaseTypeRangeLookupStrategy>().Lookup();
                // The purchase type keys must come back in exactly this order, compared as boxed
                // objects.
                Assert.Equal(new object[] { 1, 2, 5, 6, 7 }, types.Select(t => t.Key));

                var maintenanceOnly = new EntitlementTransactionBuilderModel { PurchaseTypeID = PurchaseOrderDetailType.MaintenanceStandalone };
                var software = new EntitlementTransactionBuilderModel { PurchaseTypeID = PurchaseOrderDetailType.Software };
                var maintenanceTypes = WebHost.Resolve<MaintenanceTypeListValueRangeLookupStrategy>();
                // A standalone maintenance purchase leaves LicenseMaintenanceType.None out of the
                // range, while a software purchase keeps it.
                Assert.DoesNotContain(maintenanceTypes.Lookup(Metadata(maintenanceOnly)), t => Equals(t.Key, LicenseMaintenanceType.None));
                Assert.Contains(maintenanceTypes.Lookup(Metadata(software)), t => Equals(t.Key, LicenseMaintenanceType.None));

                var licenseOptions = WebHost.Resolve<LicenseSelectOptionsRangeLookupStrategy>().Lookup(Metadata(software));
                // For a software purchase the destination choices are Recommended and then
                // Selected, in that order and with nothing else.
                Assert.Equal(new object[] { EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Recommended, EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Selected },
                    licenseOptions.Select(o => o.Key));
            }
        }

        /// <summary>
        /// Each higher level extends the lower one. Read-only grants list and read, write-public
        /// adds modify and create, and private adds delete.
        /// </summary>
        [Fact]
        public void EachPrivilegeGrantsThePurchaseFeaturesUpToItsLevel()
        {
            Assert.Equal(new[] { "CMPurchaseOrders_list", "CMPurchaseOrders_read" }, Granted(PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMPurchaseOrders_list", "CMPurchaseOrders_read", "CMPurchaseOrders_modify", "CMPurchaseOrders_create" }, Granted(PrivilegeType.WritePublic));
            Assert.Equal(new[] { "CMPurchaseOrders_list", "CMPurchaseOrders_read", "CMPurchaseOrders_modify", "CMPurchaseOrders_create", "CMPurchaseOrders_delete" }, Granted(PrivilegeType.Private));
            // At private level, the CMPO features whose state is not Grant must be exactly these
            // three, in this order. The prefix filter leaves out features of other areas.
            Assert.Equal(new[] { "CMPOAssignLic_modify", "CMPOCreateLic_modify", "CMPOBatchProc_modify" },
                new PurchaseAccessRight().GetAccessRight(PrivilegeType.Private).FeatureSets[PrivilegeType.Private].Where(f => f.AccessLevel != AccessFeatureState.Grant && f.Name.StartsWith("CMPO")).Select(f => f.Name));
        }

        private static string[] Granted(PrivilegeType privilege)
        {
            return AccessRightTestData.Granted(new PurchaseAccessRight().GetAccessRight(privilege), privilege);
        }

        /// <summary>
        /// Builds metadata for DestLicenseSelectOptions and puts the model into view data under
        /// Model_ViewData. A strategy handed only the metadata can then reach the model.
        /// </summary>
        private static ModelMetadata Metadata(EntitlementTransactionBuilderModel model)
        {
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForProperty(() => model.DestLicenseSelectOptions, typeof(EntitlementTransactionBuilderModel), "DestLicenseSelectOptions");
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(model);
            return metadata;
        }

        /// <summary>
        /// Saves the version first so its generated id can be set on the title. The name and ID
        /// string are built from the arguments: for example, product 9140 with version 2 gives
        /// "Upgrade Suite 2" and REC-9140-2.
        /// </summary>
        private static SoftwareTitle Title(XpoSession session, int productID, string name, string version, int weight)
        {
            var titleVersion = new SoftwareTitleVersion { SoftwareTitleProductID = productID, VersionName = version, VersionWeight = weight };
            session.Save(titleVersion);
            var title = new SoftwareTitle { FullName = name + " " + version, WelrotecID = "REC-" + productID + "-" + version, SoftwareTitleProductID = productID, SoftwareTitleVersionIDNullable = titleVersion.SoftwareTitleVersionID };
            session.Save(title);
            return title;
        }
    }
}
