/*
 * Exercises the licence service's key, metric, exemption reason, licence type and drop-down lookup
 * operations, each test opening a request as admin with the rights in s_Rights and resolving the
 * service from the host. NewLicense creates licences through the edit persistence strategy.
 * AllocateComputer then reopens a saved licence and attaches a new computer with a key or
 * exemption reason, which is what makes those items count as in use. MetadataWithParent builds the
 * metadata that the metric and type lookups receive, and Csv turns text into the stream that the
 * key import reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Licenses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class LicenseKeyAndLookupTests
    {
        /// <summary>
        /// Granted to every request in this class, covering the delete calls as well as creation
        /// and edits.
        /// </summary>
        private static readonly string[] s_Rights = { "CMLicenses_create", "CMLicenses_modify", "CMLicenses_delete" };

        [Fact]
        public void LicenceKeysAreSavedCheckedImportedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILicensesService licenses = WebHost.Resolve<ILogic>().Licenses;
                // The licence is saved first so that its ID is available to own the keys.
                int licenseID = NewLicense(licenses, "Keys Licence", 1);
                // Passing 0 as the key ID adds a new key to the licence.
                licenses.SaveLicenseKey(0, "AAAA-1111", licenseID);
                licenses.SaveLicenseKey(0, "BBBB-2222", licenseID);
                // The first listed key is the one later renamed, allocated and deleted; its Key is
                // an object and is cast to int.
                int firstKeyID = (int)licenses.GetLicenseKeysByLicense(licenseID, 1).First().Key;
                // Saving with an existing key ID replaces that key's value in place: the later
                // listing holds AAAA-1112 and no AAAA-1111, with still four keys in all.
                licenses.SaveLicenseKey(firstKeyID, "AAAA-1112", licenseID);
                // Allocating a computer with this key and no exemption reason (0) is what makes
                // SoftwareLicenseKeyInUse true below.
                AllocateComputer(licenses, licenseID, "KEYED-PC", firstKeyID, 0);
                // The CSV has four data rows: CCCC-3333 twice, DDDD-4444 once, and one row with an
                // empty key value. The expected count of 2 means the repeated value and the blank
                // row add nothing, so only CCCC-3333 and DDDD-4444 are new.
                int imported = licenses.ImportLicenseKeysFile(Csv("LicenseKeyValue,Seats\nCCCC-3333,5\nDDDD-4444,2\nCCCC-3333,1\n,4\n"), "keys.csv", licenseID);

                Assert.Equal(2, imported);
                // Two saved keys plus two imported ones give four values; OrderBy makes the
                // comparison independent of listing order.
                Assert.Equal(new[] { "AAAA-1112", "BBBB-2222", "CCCC-3333", "DDDD-4444" }, licenses.GetLicenseKeysByLicense(licenseID, 4).Select(k => k.Value).OrderBy(v => v));
                Assert.True(licenses.IsSoftwareLicenseKeyValueExists(licenseID, "CCCC-3333"));
                Assert.True(licenses.SoftwareLicenseKeyInUse(firstKeyID, licenseID));

                // Unlike a metric or exemption reason in use (see
                // AMetricOrExemptionReasonInUseIsNotDeleted), a key that a computer holds is still
                // deleted, and its use goes with it.
                licenses.DeleteLicenseKey(firstKeyID, licenseID);

                Assert.False(licenses.SoftwareLicenseKeyInUse(firstKeyID, licenseID));
                Assert.False(licenses.IsSoftwareLicenseKeyValueExists(licenseID, "AAAA-1112"));
                // Four keys less the deleted one leaves three.
                Assert.Equal(3, licenses.GetLicenseKeysByLicense(licenseID, 1).Count);
            }
        }

        [Fact]
        public void MetricsAndExemptionReasonsAreMadeRenamedListedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILicensesService licenses = WebHost.Resolve<ILogic>().Licenses;
                // Metrics belong to a licence type, here 16; Value unwraps the returned ID.
                int coresID = licenses.SoftwareLicenseMetricEnsureExists("Cores", 16).Value;
                int socketsID = licenses.SoftwareLicenseMetricEnsureExists("Sockets", 16).Value;
                // Renaming takes the metric ID and its licence type, so Sockets becomes Boards
                // under type 16.
                licenses.SoftwareLicenseMetricRename(socketsID, 16, "Boards");
                int labID = licenses.SoftwareLicenseExemptionReasonEnsureExists("Lab machine").SoftwareLicenseExemptionReasonID;
                int spareID = licenses.SoftwareLicenseExemptionReasonEnsureExists("Spare").SoftwareLicenseExemptionReasonID;
                licenses.SoftwareLicenseExemptionReasonRename(spareID, "Cold spare");

                // Asking again with a differently cased name returns the existing Cores metric
                // instead of adding one, so the name match ignores case.
                Assert.Equal(coresID, licenses.SoftwareLicenseMetricEnsureExists("cores", 16));
                Assert.Equal(labID, licenses.SoftwareLicenseExemptionReasonEnsureExists("Lab machine").SoftwareLicenseExemptionReasonID);
                // The expected list has the renamed Boards before Cores, in name order, and no
                // Sockets.
                Assert.Equal(new[] { "Boards", "Cores" }, licenses.GetAllSoftwareLicenseMetric(16).Select(m => m.Name));
                Assert.False(licenses.IsSoftwareLicenseMetricNotExist("Boards"));
                // No licence uses Cores, which lets the delete below remove it.
                Assert.True(licenses.CheckMetricTypeNotInUse(coresID));
                // No allocation uses Cold spare, so the delete below removes it.
                Assert.False(licenses.SoftwareLicenseExemptionReasonInUse(spareID));
                Assert.Equal(spareID, licenses.GetSoftwareLicenseExemptionReasonByName("Cold spare").SoftwareLicenseExemptionReasonID);

                licenses.DeleteSoftwareLicenseMetricById(coresID);
                licenses.DeleteSoftwareLicenseExemptionReason(spareID);

                Assert.True(licenses.IsSoftwareLicenseMetricNotExist("Cores"));
                // Deleting Cold spare leaves the other reason made here in place.
                Assert.Contains(licenses.GetAllSoftwareLicenseExemptionReasons(), r => r.ExemptionReason == "Lab machine");
                Assert.DoesNotContain(licenses.GetAllSoftwareLicenseExemptionReasons(), r => r.SoftwareLicenseExemptionReasonID == spareID);
            }
        }

        [Fact]
        public void LicenceTypesPurchaseTypesAndPurchasingProgramsAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILicensesService licenses = WebHost.Resolve<ILogic>().Licenses;

                // Type 16 is listed under the display name Oracle Processor, and the TVOnlyLicense
                // type is left out of the list.
                NameIDInfoI18NCollection types = licenses.GetAllLicenseTypes();
                Assert.Contains(types, t => t.ID == 16 && t.DisplayName == "Oracle Processor");
                Assert.DoesNotContain(types, t => t.ID == (int)LicenseType.TVOnlyLicense);
                // Purchase types come back in the order 0, 1, 3, 2, not sorted by ID.
                Assert.Equal(new[] { 0, 1, 3, 2 }, licenses.GetAllPurchaseTypes().Select(t => t.ID));
                // For Microsoft the programs are expected in alphabetical order starting with All
                // Microsoft; for Oracle the only entry has ID 0.
                Assert.Equal(new[] { "All Microsoft", "Enterprise Agreement", "Open License", "Select Plus" }, licenses.GetPurchasingPrograms("Microsoft").Select(p => p.DisplayName));
                Assert.Equal(new[] { 0 }, licenses.GetPurchasingPrograms("Oracle").Select(p => p.ID));
                // A licence type can be found by its resource name;
                // SoftwareLicenseType_Installation gives ID 1.
                Assert.Equal(1, licenses.GetSoftwareLicenseTypeByResourceName("SoftwareLicenseType_Installation").SoftwareLicenseTypeID);
            }
        }

        [Fact]
        public void DropDownsListLicenceTypesMetricsExemptionReasonsAndPublishers()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                ILicensesService licenses = logic.Licenses;
                // The metric is made for licence type 17, the same type as the licence saved
                // below, so the metric lookup for that licence offers it.
                int metricID = licenses.SoftwareLicenseMetricEnsureExists("Drop-down metric", 17).Value;
                int reasonID = licenses.SoftwareLicenseExemptionReasonEnsureExists("Drop-down reason").SoftwareLicenseExemptionReasonID;
                int publisherID = VendorTestData.SaveVendor("Drop-down Publisher");
                // A second vendor saved the same way but never named as a licence's publisher; the
                // publisher lookup is expected to leave it out.
                VendorTestData.SaveVendor("Drop-down Supplier");
                LicenseEditModel model = licenses.GetEmptyLicenseForEdit(17);
                model.Name = "Drop-down Licence";
                model.LicenseTypeID = 17;
                model.PublisherID = publisherID;
                WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
                // The metadata carries the saved model, so the lookups given it can read the
                // licence and its type 17.
                ModelMetadata metadata = MetadataWithParent(model);

                // Keys in these lookups are objects, so the type key is cast to int.
                Assert.Contains(WebHost.Resolve<LicenseTypeRangeLookupStrategy>().Lookup(metadata), t => (int)t.Key == 17);
                // The supported-type lookup offers as many types as GetAllLicenseTypes lists.
                Assert.Equal(licenses.GetAllLicenseTypes().Count, WebHost.Resolve<SupportedLicenseTypeRangeLookupStrategy>().Lookup().Count);
                // Each entry pairs the metric ID with its name.
                Assert.Contains(new KeyValuePair<object, string>(metricID, "Drop-down metric"), WebHost.Resolve<OracleLicenseTypeMetricRangeLookupStrategy>().Lookup(metadata));
                Assert.Contains(new KeyValuePair<object, string>(reasonID, "Drop-down reason"), WebHost.Resolve<ExemptionReasonRangeLookupStrategy>().Lookup());
                IList<KeyValuePair<object, string>> publishers = WebHost.Resolve<PublisherLookupStrategy>().Lookup();
                Assert.Contains(new KeyValuePair<object, string>(publisherID, "Drop-down Publisher"), publishers);
                Assert.DoesNotContain(publishers, p => p.Value == "Drop-down Supplier");
            }
        }

        [Fact]
        public void AKeyValueCountsAsExistingOnlyForTheLicenceThatHoldsIt()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILicensesService licenses = WebHost.Resolve<ILogic>().Licenses;
                int holderID = NewLicense(licenses, "Key Holder Licence", 1);
                int otherID = NewLicense(licenses, "Other Key Licence", 1);
                licenses.SaveLicenseKey(0, "SHARED-0001", holderID);

                Assert.True(licenses.IsSoftwareLicenseKeyValueExists(holderID, "SHARED-0001"));
                Assert.False(licenses.IsSoftwareLicenseKeyValueExists(otherID, "SHARED-0001"));
            }
        }

        [Fact]
        public void AMetricOrExemptionReasonInUseIsNotDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILicensesService licenses = WebHost.Resolve<ILogic>().Licenses;
                var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
                int metricID = licenses.SoftwareLicenseMetricEnsureExists("Used metric", 17).Value;
                int reasonID = licenses.SoftwareLicenseExemptionReasonEnsureExists("Used reason").SoftwareLicenseExemptionReasonID;
                LicenseEditModel model = licenses.GetEmptyLicenseForEdit(17);
                model.Name = "In Use Licence";
                model.LicenseTypeID = 17;
                // The type 17 licence uses the metric, which puts the metric in use.
                model.SoftwareLicenseMetricID = metricID;
                strategy.Save(model);
                // No key (0) but the reason, so the reason is in use through this allocation.
                AllocateComputer(licenses, model.SoftwareLicenseID, "EXEMPT-PC", 0, reasonID);

                // Both deletes are called while the items are in use; the assertions that follow
                // expect both to remain.
                licenses.DeleteSoftwareLicenseMetricById(metricID);
                licenses.DeleteSoftwareLicenseExemptionReason(reasonID);

                Assert.False(licenses.CheckMetricTypeNotInUse(metricID));
                Assert.True(licenses.SoftwareLicenseExemptionReasonInUse(reasonID));
                Assert.Contains(licenses.GetAllSoftwareLicenseMetric(17), m => m.SoftwareLicenseMetricID == metricID);
                Assert.NotNull(licenses.GetSoftwareLicenseExemptionReasonByName("Used reason"));
            }
        }

        private static int NewLicense(ILicensesService licenses, string name, int licenseTypeID)
        {
            // Starts from an empty edit model for the type; Save fills in SoftwareLicenseID, which
            // is returned.
            LicenseEditModel model = licenses.GetEmptyLicenseForEdit(licenseTypeID);
            model.Name = name;
            model.LicenseTypeID = licenseTypeID;
            WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
            return model.SoftwareLicenseID;
        }

        /// <summary>
        /// Allocates the licence to a new computer, with the key and exemption reason (0 for none), through the licence's computer consumption.
        /// </summary>
        private static void AllocateComputer(ILicensesService licenses, int licenseID, string computerName, int keyID, int exemptionReasonID)
        {
            var computer = new ComplianceComputer { ComputerName = computerName };
            // The computer is saved before its ComplianceComputerID is read for the tree key.
            WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Save(computer);
            // The licence is reloaded for edit so that the new computer is added to its current
            // consumption and saved with the rest of the licence.
            LicenseEditModel model = licenses.GetLicenseForEdit(licenseID);
            model.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel
            {
                TreeKey = computer.ComplianceComputerID.ToString(),
                Assigned = true,
                SoftwareLicenseKeyID = keyID,
                SoftwareLicenseExemptionReasonID = exemptionReasonID
            });
            WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
        }

        /// <summary>
        /// The metadata of a property of the licence edit model, with the model as its parent, as the edit view gives it.
        /// </summary>
        private static ModelMetadata MetadataWithParent(LicenseEditModel model)
        {
            // Metadata for SoftwareLicenseMetricID, read from the model instance through the
            // accessor.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForProperty(() => model.SoftwareLicenseMetricID, typeof(LicenseEditModel), "SoftwareLicenseMetricID");
            // Model_ViewData holds a ViewDataDictionary over the whole model, giving a lookup the
            // parent licence and not only the property.
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(model);
            return metadata;
        }

        private static Stream Csv(string text)
        {
            // UTF-8 bytes without a byte-order mark, in a stream positioned at its start for the
            // import to read.
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }
    }
}
