// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of licences, their alerts, exemption reasons and metrics,
// and the applications that they cover, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// The alert types that the licence alert procedures raise: ID, name and message.
        /// </summary>
        private const int c_AlertTypeLicenseMaintenanceExpired = 61;
        private const int c_AlertTypeLicenseUsedOnUncoveredCloudServiceProviders = 62;
        private const int c_AlertTypePurchaseNotLinkedToLicense = 63;

        private static readonly Dictionary<int, KeyValuePair<string, string>> s_LicenseAlertTypes = new Dictionary<int, KeyValuePair<string, string>>
        {
            { c_AlertTypeLicenseMaintenanceExpired, new KeyValuePair<string, string>("LicenseMaintenanceExpired", "The maintenance purchased for this license has expired.") },
            { c_AlertTypeLicenseUsedOnUncoveredCloudServiceProviders, new KeyValuePair<string, string>("LicenseUsedOnUncoveredCloudServiceProviders", "This license is allocated to computers of cloud service providers that its use rights do not cover: {0}.") },
            { c_AlertTypePurchaseNotLinkedToLicense, new KeyValuePair<string, string>("PurchaseNotLinkedToLicense", "This purchase is no longer linked to any license.") },
        };

        /// <summary>
        /// dbo.ComplianceComputerRoleGetAllI18N
        /// </summary>
        public ComplianceComputerRoleCollection ComplianceComputerRoleGetAllI18N()
        {
            var roles = new ComplianceComputerRoleCollection();
            roles.AddRange(m_Layer.GetXpoSession().Query<ComplianceComputerRole>().OrderBy(r => r.DefaultValue));
            return roles;
        }

        /// <summary>
        /// dbo.GetAlertsBySoftwareLicenseIDs
        /// </summary>
        public AlertInfoCollection GetAlertsBySoftwareLicenseIDs(int[] softwareLicenseIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.SoftwareLicenseIDNullable, softwareLicenseIDs);
        }

        /// <summary>
        /// The alerts about the rows with the IDs, as the dbo.GetAlertsBy... procedures list them: oldest first, with their type's name and message.
        /// </summary>
        private static AlertInfoCollection AlertsAbout(XpoSession session, Func<Alert, int?> about, int[] ids)
        {
            var keys = new HashSet<int>(ids ?? new int[0]);
            Dictionary<int, AlertType> types = session.Query<AlertType>().ToDictionary(t => t.AlertTypeID);
            var alerts = new AlertInfoCollection();
            foreach (Alert alert in session.Query<Alert>().Where(a => about(a) != null && keys.Contains(about(a).Value)).OrderBy(a => a.AlertID))
            {
                AlertType type;
                types.TryGetValue(alert.AlertTypeID, out type);
                string message = type != null ? type.Message : null;
                alerts.Add(new AlertInfo
                {
                    AlertID = alert.AlertID,
                    AlertTypeID = alert.AlertTypeID,
                    AlertTypeName = type != null ? type.Name : null,
                    AlertMessage = message != null && alert.MessageArgument != null ? String.Format(message, alert.MessageArgument) : message,
                    Ignored = alert.Ignored,
                    CreationDate = alert.CreationDate
                });
            }
            return alerts;
        }

        /// <summary>
        /// dbo.GetSoftwareLicenseAllocationByComplianceUserIDOrAccessingUserID
        /// </summary>
        public SoftwareLicenseAllocation GetSoftwareLicenseAllocationByComplianceUserIDOrAccessingUserID(int softwareLicenseID, int? complianceUserID, int? accessingUserID)
        {
            if (complianceUserID == null && accessingUserID == null)
            {
                return null;
            }
            return m_Layer.GetXpoSession().Query<SoftwareLicenseAllocation>()
                .Where(a => a.SoftwareLicenseID == softwareLicenseID
                    && a.ComplianceComputerIDNullable == null
                    && a.ComplianceUserIDNullable == complianceUserID
                    && a.AccessingUserIDNullable == accessingUserID)
                .OrderBy(a => a.SoftwareLicenseAllocationID)
                .FirstOrDefault();
        }

        /// <summary>
        /// dbo.ProcessAlertsForPurchaseOrderDetailsRelatedToLicense
        /// </summary>
        public void ProcessAlertsForPurchaseOrderDetailsRelatedToLicense(int[] purchaseOrderDetailIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var licenseIDs = new HashSet<int>(session.Query<SoftwareLicense>().Select(l => l.SoftwareLicenseID));
            foreach (int purchaseOrderDetailID in (purchaseOrderDetailIDs ?? new int[0]).Distinct())
            {
                int id = purchaseOrderDetailID;
                bool linked = session.Query<EntitlementTransaction>().Any(t => t.PurchaseOrderDetailID == id && licenseIDs.Contains(t.SoftwareLicenseID));
                bool exists = session.Query<PurchaseOrderDetail>().Any(p => p.PurchaseOrderDetailID == id);
                SetAlert(session, c_AlertTypePurchaseNotLinkedToLicense, null, id, exists && !linked, null);
            }
        }

        /// <summary>
        /// dbo.ProcessAlertsForSoftwareLicensesCloudServiceProviders
        /// </summary>
        public void ProcessAlertsForSoftwareLicensesCloudServiceProviders(int[] softwareLicenseIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            foreach (int softwareLicenseID in (softwareLicenseIDs ?? new int[0]).Distinct())
            {
                int id = softwareLicenseID;
                bool exists = session.Query<SoftwareLicense>().Any(l => l.SoftwareLicenseID == id);
                bool coversAll = session.Query<SoftwareLicenseUseRight>().Any(u => u.SoftwareLicenseID == id && u.CoverAllCloudProviders);
                var covered = new HashSet<int>(session.Query<SoftwareLicenseCloudServiceProvider>().Where(p => p.SoftwareLicenseID == id).Select(p => p.CloudServiceProviderID));
                var computerIDs = new HashSet<int>(session.Query<SoftwareLicenseAllocation>()
                    .Where(a => a.SoftwareLicenseID == id && a.ComplianceComputerIDNullable != null)
                    .Select(a => a.ComplianceComputerIDNullable.Value));
                List<int> uncovered = session.Query<ComplianceComputer>()
                    .Where(c => computerIDs.Contains(c.ComplianceComputerID) && c.CloudServiceProviderIDNullable != null && !covered.Contains(c.CloudServiceProviderIDNullable.Value))
                    .Select(c => c.CloudServiceProviderIDNullable.Value)
                    .Distinct()
                    .ToList();
                Dictionary<int, string> names = session.Query<CloudServiceProvider>().Where(p => uncovered.Contains(p.CloudServiceProviderID)).ToDictionary(p => p.CloudServiceProviderID, p => p.Name);
                string providers = String.Join(", ", uncovered.Select(p => names.ContainsKey(p) ? names[p] : p.ToString()).OrderBy(n => n));
                SetAlert(session, c_AlertTypeLicenseUsedOnUncoveredCloudServiceProviders, id, null, exists && !coversAll && uncovered.Count > 0, providers);
            }
        }

        /// <summary>
        /// dbo.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases
        /// </summary>
        public void ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(int[] softwareLicenseIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            DateTime today = DateTime.UtcNow.Date;
            foreach (int softwareLicenseID in (softwareLicenseIDs ?? new int[0]).Distinct())
            {
                int id = softwareLicenseID;
                SoftwareLicense license = session.Query<SoftwareLicense>().FirstOrDefault(l => l.SoftwareLicenseID == id);
                List<PurchaseOrderDetail> maintenance = MaintenancePurchases(session, id);
                bool expired = license != null
                    && !license.AllowMaintenanceToExpire
                    && maintenance.Count > 0
                    && maintenance.All(p => p.ExpiryDateNullable != null && p.ExpiryDateNullable.Value.Date < today);
                SetAlert(session, c_AlertTypeLicenseMaintenanceExpired, id, null, expired, null);
            }
        }

        /// <summary>
        /// dbo.ReApplySoftwareTitlesByUpDownGradeRights
        /// </summary>
        public void ReApplySoftwareTitlesByUpDownGradeRights(IComplianceDatabaseLayer databaseLayer, int softwareLicenseID)
        {
            XpoSession session = (databaseLayer ?? m_Layer).GetXpoSession();
            List<SoftwareTitleLicense> links = session.Query<SoftwareTitleLicense>().Where(l => l.SoftwareLicenseID == softwareLicenseID).ToList();
            foreach (SoftwareTitleLicense derived in links.Where(l => l.AddedByUpDownGradeRights))
            {
                session.Delete(derived);
            }
            var covered = new HashSet<int>(links.Where(l => !l.AddedByUpDownGradeRights).Select(l => l.SoftwareTitleID));
            List<SoftwareTitle> titles = session.Query<SoftwareTitle>().ToList();
            Dictionary<int, double> versionWeights = session.Query<SoftwareTitleVersion>().ToDictionary(v => v.SoftwareTitleVersionID, v => v.VersionWeight);
            Dictionary<int, double> editionWeights = session.Query<SoftwareTitleEdition>().ToDictionary(e => e.SoftwareTitleEditionID, e => e.EditionWeight);
            Func<int?, double?> versionWeight = id => id != null && versionWeights.ContainsKey(id.Value) ? versionWeights[id.Value] : (double?)null;
            Func<int?, double?> editionWeight = id => id != null && editionWeights.ContainsKey(id.Value) ? editionWeights[id.Value] : (double?)null;

            var added = new HashSet<int>();
            foreach (SoftwareLicenseProduct product in session.Query<SoftwareLicenseProduct>().Where(p => p.SoftwareLicenseID == softwareLicenseID && !p.IsSoftwareTitleProductIDNull && (p.UpgradeEnabled || p.DowngradeEnabled)).ToList())
            {
                List<SoftwareTitle> productTitles = titles.Where(t => t.SoftwareTitleProductID == product.SoftwareTitleProductID).ToList();
                foreach (SoftwareTitle primary in productTitles.Where(t => covered.Contains(t.SoftwareTitleID)).ToList())
                {
                    double? primaryVersion = versionWeight(primary.SoftwareTitleVersionIDNullable);
                    double? primaryEdition = editionWeight(primary.SoftwareTitleEditionIDNullable);
                    foreach (SoftwareTitle candidate in productTitles.Where(t => !covered.Contains(t.SoftwareTitleID)))
                    {
                        double? version = versionWeight(candidate.SoftwareTitleVersionIDNullable);
                        double? edition = editionWeight(candidate.SoftwareTitleEditionIDNullable);
                        bool sameEdition = edition == primaryEdition;
                        bool sameVersion = version == primaryVersion;
                        bool upgrade = product.UpgradeEnabled && product.UpgradeToVersion && sameEdition
                            && version != null && primaryVersion != null && version > primaryVersion
                            && (product.UpgradeToVersionIDNullable == null || version <= versionWeight(product.UpgradeToVersionIDNullable));
                        bool downgradeVersion = product.DowngradeEnabled && product.DowngradeToVersion
                            && version != null && primaryVersion != null && version < primaryVersion
                            && (product.DowngradeToVersionIDNullable == null || version >= versionWeight(product.DowngradeToVersionIDNullable));
                        bool downgradeEdition = product.DowngradeEnabled && product.DowngradeToEdition
                            && edition != null && primaryEdition != null && edition < primaryEdition
                            && (product.DowngradeToEditionIDNullable == null || edition >= editionWeight(product.DowngradeToEditionIDNullable));
                        bool downgrade = (downgradeVersion && (sameEdition || downgradeEdition)) || (downgradeEdition && sameVersion);
                        if (upgrade || downgrade)
                        {
                            added.Add(candidate.SoftwareTitleID);
                        }
                    }
                }
            }

            foreach (int softwareTitleID in added.OrderBy(id => id))
            {
                session.Save(new SoftwareTitleLicense
                {
                    SoftwareTitleLicenseID = NextID(session.Query<SoftwareTitleLicense>().Select(l => l.SoftwareTitleLicenseID)),
                    SoftwareLicenseID = softwareLicenseID,
                    SoftwareTitleID = softwareTitleID,
                    AddedByUpDownGradeRights = true
                });
            }
        }

        /// <summary>
        /// dbo.SoftwareLicenseExemptionReasonDelete
        /// </summary>
        public void SoftwareLicenseExemptionReasonDelete(int softwareLicenseExemptionReasonID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            if (SoftwareLicenseExemptionReasonIsUsed(softwareLicenseExemptionReasonID))
            {
                return;
            }
            foreach (SoftwareLicenseExemptionReasonInfo reason in session.Query<SoftwareLicenseExemptionReasonInfo>().Where(r => r.SoftwareLicenseExemptionReasonID == softwareLicenseExemptionReasonID).ToList())
            {
                session.Delete(reason);
            }
        }

        /// <summary>
        /// dbo.SoftwareLicenseExemptionReasonEnsureExists
        /// </summary>
        public SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonEnsureExists(string exemptionReason)
        {
            if (String.IsNullOrWhiteSpace(exemptionReason))
            {
                return null;
            }
            XpoSession session = m_Layer.GetXpoSession();
            string name = exemptionReason.Trim();
            SoftwareLicenseExemptionReasonInfo reason = session.Query<SoftwareLicenseExemptionReasonInfo>()
                .FirstOrDefault(r => String.Equals(r.ExemptionReason, name, StringComparison.OrdinalIgnoreCase));
            if (reason == null)
            {
                reason = new SoftwareLicenseExemptionReasonInfo
                {
                    SoftwareLicenseExemptionReasonID = NextID(session.Query<SoftwareLicenseExemptionReasonInfo>().Select(r => r.SoftwareLicenseExemptionReasonID)),
                    ExemptionReason = name
                };
                session.Save(reason);
            }
            return reason;
        }

        /// <summary>
        /// dbo.SoftwareLicenseExemptionReasonIsUsed
        /// </summary>
        public bool SoftwareLicenseExemptionReasonIsUsed(int softwareLicenseExemptionReasonID)
        {
            return m_Layer.GetXpoSession().Query<SoftwareLicenseAllocation>().Any(a => a.SoftwareLicenseExemptionReasonIDNullable == softwareLicenseExemptionReasonID);
        }

        /// <summary>
        /// dbo.SoftwareLicenseExemptionReasonRename
        /// </summary>
        public SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonRename(int softwareLicenseExemptionReasonID, string exemptionReason)
        {
            XpoSession session = m_Layer.GetXpoSession();
            SoftwareLicenseExemptionReasonInfo reason = session.Query<SoftwareLicenseExemptionReasonInfo>().FirstOrDefault(r => r.SoftwareLicenseExemptionReasonID == softwareLicenseExemptionReasonID);
            if (reason != null && !String.IsNullOrWhiteSpace(exemptionReason))
            {
                reason.ExemptionReason = exemptionReason.Trim();
                session.Save(reason);
            }
            return reason;
        }

        /// <summary>
        /// dbo.SoftwareLicenseHasMaintenance
        /// </summary>
        public bool SoftwareLicenseHasMaintenance(int softwareLicenseID)
        {
            return MaintenancePurchases(m_Layer.GetXpoSession(), softwareLicenseID).Count > 0;
        }

        /// <summary>
        /// dbo.SoftwareLicenseMetricEnsureExists
        /// </summary>
        public int? SoftwareLicenseMetricEnsureExists(string name, int softwareLicenseTypeID)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            XpoSession session = m_Layer.GetXpoSession();
            string metricName = name.Trim();
            SoftwareLicenseMetricInfo metric = session.Query<SoftwareLicenseMetricInfo>()
                .FirstOrDefault(m => m.SoftwareLicenseTypeID == softwareLicenseTypeID && String.Equals(m.Name, metricName, StringComparison.OrdinalIgnoreCase));
            if (metric == null)
            {
                metric = new SoftwareLicenseMetricInfo
                {
                    // an identity: never a key that a metric or a licence holds
                    SoftwareLicenseMetricID = NextID(session.Query<SoftwareLicenseMetricInfo>().Select(m => m.SoftwareLicenseMetricID)
                        .Concat(session.Query<SoftwareLicense>().Select(l => l.SoftwareLicenseMetricIDNullable ?? 0))),
                    SoftwareLicenseTypeID = softwareLicenseTypeID,
                    Name = metricName
                };
                session.Save(metric);
            }
            return metric.SoftwareLicenseMetricID;
        }

        /// <summary>
        /// dbo.SoftwareLicenseMetricRename
        /// </summary>
        public void SoftwareLicenseMetricRename(int softwareLicenseMetricID, int softwareLicenseTypeID, string name)
        {
            XpoSession session = m_Layer.GetXpoSession();
            SoftwareLicenseMetricInfo metric = session.Query<SoftwareLicenseMetricInfo>().FirstOrDefault(m => m.SoftwareLicenseMetricID == softwareLicenseMetricID);
            if (metric != null && !String.IsNullOrWhiteSpace(name))
            {
                metric.Name = name.Trim();
                metric.SoftwareLicenseTypeID = softwareLicenseTypeID;
                session.Save(metric);
            }
        }

        /// <summary>
        /// dbo.SoftwareLicensePropertiesSynchronizeOnLicenseTypeChange
        /// </summary>
        public void SoftwareLicensePropertiesSynchronizeOnLicenseTypeChange(int softwareLicenseID, int softwareLicenseTypeID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var typeProperties = new HashSet<int>(session.Query<SoftwareLicenseTypeProperty>().Where(p => p.SoftwareLicenseTypeID == softwareLicenseTypeID).Select(p => p.SoftwareLicenseTypePropertyID));
            foreach (SoftwareLicensePropertyValue value in session.Query<SoftwareLicensePropertyValue>().Where(v => v.SoftwareLicenseID == softwareLicenseID && !typeProperties.Contains(v.SoftwareLicenseTypePropertyID)).ToList())
            {
                session.Delete(value);
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleEditionGetAllByFullNameAndLesserThanWeight
        /// </summary>
        public SoftwareTitleEditionCollection SoftwareTitleEditionGetAllByFullNameAndLesserThanWeight(int softwareTitleID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var editions = new SoftwareTitleEditionCollection();
            SoftwareTitle title = session.Query<SoftwareTitle>().FirstOrDefault(t => t.SoftwareTitleID == softwareTitleID);
            if (title == null)
            {
                return editions;
            }
            SoftwareTitleEdition current = session.Query<SoftwareTitleEdition>().FirstOrDefault(e => e.SoftwareTitleEditionID == title.SoftwareTitleEditionIDNullable);
            if (current == null)
            {
                return editions;
            }
            editions.AddRange(session.Query<SoftwareTitleEdition>()
                .Where(e => e.SoftwareTitleProductID == title.SoftwareTitleProductID && e.EditionWeight < current.EditionWeight)
                .OrderByDescending(e => e.EditionWeight));
            return editions;
        }

        /// <summary>
        /// dbo.SoftwareTitleGetBySoftwareRecognitionID
        /// </summary>
        public SoftwareTitle SoftwareTitleGetBySoftwareRecognitionID(string softwareRecognitionID)
        {
            if (String.IsNullOrEmpty(softwareRecognitionID))
            {
                return null;
            }
            return m_Layer.GetXpoSession().Query<SoftwareTitle>()
                .FirstOrDefault(t => String.Equals(t.WelrotecID, softwareRecognitionID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// dbo.SoftwareTitleInfoRetrieveBySoftwareTitleID
        /// </summary>
        public SoftwareTitleInfo SoftwareTitleInfoRetrieveBySoftwareTitleID(int softwareTitleID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            SoftwareTitle title = session.Query<SoftwareTitle>().FirstOrDefault(t => t.SoftwareTitleID == softwareTitleID);
            if (title == null)
            {
                return null;
            }
            SoftwareTitleProduct product = session.Query<SoftwareTitleProduct>().FirstOrDefault(p => p.SoftwareTitleProductID == title.SoftwareTitleProductID);
            SoftwareTitlePublisher publisher = product == null ? null : session.Query<SoftwareTitlePublisher>().FirstOrDefault(p => p.SoftwareTitlePublisherID == product.SoftwareTitlePublisherIDNullable);
            SoftwareTitleVersion version = session.Query<SoftwareTitleVersion>().FirstOrDefault(v => v.SoftwareTitleVersionID == title.SoftwareTitleVersionIDNullable);
            SoftwareTitleEdition edition = session.Query<SoftwareTitleEdition>().FirstOrDefault(e => e.SoftwareTitleEditionID == title.SoftwareTitleEditionIDNullable);
            return new SoftwareTitleInfo
            {
                SoftwareTitleID = title.SoftwareTitleID,
                FullName = title.FullName,
                Publisher = publisher != null ? publisher.PublisherName : String.Empty,
                ProductName = product != null ? product.ProductName : String.Empty,
                SoftwareTitleVersion = version != null ? version.VersionName : String.Empty,
                EditionName = edition != null ? edition.EditionName : String.Empty
            };
        }

        /// <summary>
        /// dbo.SoftwareTitleVersionGetAllByFullNameAndGreaterThanWeight
        /// </summary>
        public SoftwareTitleVersionCollection SoftwareTitleVersionGetAllByFullNameAndGreaterThanWeight(int softwareTitleID)
        {
            return VersionsOfTitleProduct(softwareTitleID, (weight, current) => weight > current);
        }

        /// <summary>
        /// dbo.SoftwareTitleVersionGetAllByFullNameAndLesserThanWeight
        /// </summary>
        public SoftwareTitleVersionCollection SoftwareTitleVersionGetAllByFullNameAndLesserThanWeight(int softwareTitleID)
        {
            return VersionsOfTitleProduct(softwareTitleID, (weight, current) => weight < current);
        }

        /// <summary>
        /// The versions of the application's product whose weights compare as asked with the application's version's.
        /// </summary>
        private SoftwareTitleVersionCollection VersionsOfTitleProduct(int softwareTitleID, Func<double, double, bool> compare)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var versions = new SoftwareTitleVersionCollection();
            SoftwareTitle title = session.Query<SoftwareTitle>().FirstOrDefault(t => t.SoftwareTitleID == softwareTitleID);
            if (title == null)
            {
                return versions;
            }
            SoftwareTitleVersion current = session.Query<SoftwareTitleVersion>().FirstOrDefault(v => v.SoftwareTitleVersionID == title.SoftwareTitleVersionIDNullable);
            if (current == null)
            {
                return versions;
            }
            versions.AddRange(session.Query<SoftwareTitleVersion>()
                .Where(v => v.SoftwareTitleProductID == title.SoftwareTitleProductID && compare(v.VersionWeight, current.VersionWeight))
                .OrderBy(v => v.VersionWeight));
            return versions;
        }

        /// <summary>
        /// The purchase order lines buying maintenance that the licence takes entitlements from.
        /// </summary>
        private static List<PurchaseOrderDetail> MaintenancePurchases(XpoSession session, int softwareLicenseID)
        {
            var purchaseIDs = new HashSet<int>(session.Query<EntitlementTransaction>()
                .Where(t => t.SoftwareLicenseID == softwareLicenseID && t.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.SoftwareLicenseDelete)
                .Select(t => t.PurchaseOrderDetailID));
            return session.Query<PurchaseOrderDetail>().Where(p => purchaseIDs.Contains(p.PurchaseOrderDetailID) && p.MaintenanceOrServiceAgreement).ToList();
        }

        /// <summary>
        /// Raises the alert of the type on the licence or purchase order line where it applies, keeping an alert
        /// already raised (and whether it is ignored), and clears it where it does not.
        /// </summary>
        private static void SetAlert(XpoSession session, int alertTypeID, int? softwareLicenseID, int? purchaseOrderDetailID, bool applies, string messageArgument)
        {
            List<Alert> existing = session.Query<Alert>()
                .Where(a => a.AlertTypeID == alertTypeID && a.SoftwareLicenseIDNullable == softwareLicenseID && a.PurchaseOrderDetailIDNullable == purchaseOrderDetailID)
                .ToList();
            if (!applies)
            {
                foreach (Alert alert in existing)
                {
                    session.Delete(alert);
                }
                return;
            }
            EnsureAlertType(session, alertTypeID);
            Alert raised = existing.FirstOrDefault();
            if (raised == null)
            {
                raised = new Alert
                {
                    AlertTypeID = alertTypeID,
                    SoftwareLicenseIDNullable = softwareLicenseID,
                    PurchaseOrderDetailIDNullable = purchaseOrderDetailID,
                    CreationDate = DateTime.UtcNow
                };
            }
            raised.MessageArgument = messageArgument;
            session.Save(raised);
        }

        /// <summary>
        /// Makes the reference row of a licence alert type where the store lacks it.
        /// </summary>
        private static void EnsureAlertType(XpoSession session, int alertTypeID)
        {
            if (!session.Query<AlertType>().Any(t => t.AlertTypeID == alertTypeID))
            {
                KeyValuePair<string, string> type = s_LicenseAlertTypes[alertTypeID];
                session.Save(new AlertType { AlertTypeID = alertTypeID, Name = type.Key, Message = type.Value });
            }
        }

        /// <summary>
        /// The next key of a table whose key the database assigns: one more than the greatest.
        /// </summary>
        private static int NextID(IEnumerable<int> keys)
        {
            return keys.DefaultIfEmpty(0).Max() + 1;
        }
    }
}
