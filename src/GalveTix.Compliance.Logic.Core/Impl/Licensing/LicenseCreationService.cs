/*
 * Builds a new licence in one pass. The property adapter of the licence type is filled from the
 * creation request and the template, the covered applications are attached as a child adapter, and
 * the adapter is saved to get the licence ID. That ID then keys an accepted entitlement
 * transaction for each purchase line in the request. LicenseUpdateEngine then runs on the saved
 * licence, so differences from the template become proposals. The licence is returned as the
 * session loads it after all of these writes.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.API.InfosAndCollections;
using GalveTix.Compliance.Logic.Core.API.Licensing;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// Creates licences from templates: the licence with its template's application and use rights, the applications
    /// that it covers and the entitlements of its purchases.
    /// </summary>
    public class LicenseCreationService : ILicenseCreationService
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;

        public LicenseCreationService(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            // The session is shared by the publisher lookup, the entitlement transactions and the
            // final reload.
            m_Session = databaseLayer.GetXpoSession();
        }

        public SoftwareLicense CreateLicense(LicenseCreation creation)
        {
            Ensure.ArgumentNotNull("creation", creation);
            var persistence = new LicenseAdapterPersistence(m_DatabaseLayer);
            // A request without a licence type asks the persistence for type 0.
            LicensePropertyAdapter adapter = persistence.GetPropertyAdapter(creation.LicenseTypeID.GetValueOrDefault());
            adapter.LicenseName = creation.LicenseName ?? String.Empty;
            adapter.LicenseVersion = creation.Version;
            adapter.LicenseEdition = creation.Edition;
            adapter.CopyEditionAndVersion = creation.CopyEditionAndVersion;
            adapter.LicensePurchaseTypeID = creation.SoftwareLicensePurchaseTypeID.GetValueOrDefault();
            adapter.UseRightsAutoUpdated = true;
            if (!String.IsNullOrEmpty(creation.Publisher))
            {
                // The publisher is matched by exact vendor name; with no match it is set to null.
                adapter.Publisher = m_Session.Query<Vendor>().FirstOrDefault(v => v.VendorName == creation.Publisher);
            }
            LicenseTemplate template = creation.LicenseTemplate;
            if (template != null)
            {
                adapter.License.TemplateSoftwareTitleID = template.TemplateApplicationID;
                if (template.SoftwareLicenseMetricID.HasValue)
                {
                    adapter.License.SoftwareLicenseMetricIDNullable = template.SoftwareLicenseMetricID;
                    // the new licence takes the metric's default use rights
                    adapter.UseRight = persistence.NewUseRight(template.SoftwareLicenseMetricID);
                }
            }

            var applications = new LicenseRelatedApplicationsPropertyAdapter(0, creation.LicenseTypeID.GetValueOrDefault(), false);
            // Primary titles and the template application merge without duplicates: primary 5 and
            // 7 with template 7 give 5 and 7.
            var titleIDs = creation.PrimarySoftwareTitleIDs
                .Concat(template != null && template.TemplateApplicationID.HasValue ? new[] { template.TemplateApplicationID.Value } : new int[0])
                .Distinct();
            applications.RelatedApplications.AddRange(titleIDs.Select(id => new SoftwareTitleLicenseInfo { SoftwareTitleID = id }));
            adapter.ModifiedChildPropertyAdapters.Add(applications);

            int licenseID = persistence.SaveUnsafe(ref adapter);

            // Entries keyed 0 carry no purchase line and are skipped; each other entry's value
            // becomes the transaction's quantity.
            foreach (var entitlement in creation.PurchaseOrderDetailsIDWithEntitlements.Where(e => e.Key != 0))
            {
                EntitlementTransaction transaction = EntitlementTransaction.Accepted(entitlement.Key, licenseID);
                transaction.Quantity = entitlement.Value;
                m_Session.Save(transaction);
            }
            // Proposals are computed only after the licence and its entitlements exist.
            new LicenseUpdateEngine(m_DatabaseLayer).ExecuteForLicense(licenseID);
            return m_Session.GetObjectByKey<SoftwareLicense>(licenseID);
        }
    }
}
