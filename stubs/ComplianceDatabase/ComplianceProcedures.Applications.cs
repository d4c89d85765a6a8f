// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of applications (software titles), their evidence links,
// suites and alerts, each computing its answer from the stored rows.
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
        /// The alert type raised for an application whose installer evidence is also evidence of other applications.
        /// </summary>
        internal const int c_AlertTypeApplicationOverlappingInstallerEvidence = 71;

        /// <summary>
        /// dbo.ProcessAlertsForSoftwareTitles: an application whose installer evidence other applications share has
        /// an alert naming them; others have none.
        /// </summary>
        public void ProcessAlertsForSoftwareTitles(int[] softwareTitleIDs)
        {
            ProcessAlertsForSoftwareTitles(m_Layer.GetXpoSession(), softwareTitleIDs);
        }

        internal static void ProcessAlertsForSoftwareTitles(XpoSession session, int[] softwareTitleIDs)
        {
            List<SoftwareTitleInstallerEvidence> links = session.Query<SoftwareTitleInstallerEvidence>().ToList();
            Dictionary<int, string> names = session.Query<SoftwareTitle>().ToList().ToDictionary(t => t.SoftwareTitleID, t => t.FullName);
            foreach (int softwareTitleID in (softwareTitleIDs ?? new int[0]).Distinct())
            {
                int id = softwareTitleID;
                var evidence = new HashSet<int>(links.Where(l => l.SoftwareTitleID == id).Select(l => l.InstallerEvidenceID));
                List<string> overlapping = links.Where(l => l.SoftwareTitleID != id && evidence.Contains(l.InstallerEvidenceID))
                    .Select(l => names.ContainsKey(l.SoftwareTitleID) ? names[l.SoftwareTitleID] : l.SoftwareTitleID.ToString())
                    .Distinct().OrderBy(n => n).ToList();
                List<Alert> existing = session.Query<Alert>()
                    .Where(a => a.AlertTypeID == c_AlertTypeApplicationOverlappingInstallerEvidence && a.SoftwareTitleIDNullable == id).ToList();
                if (!names.ContainsKey(id) || overlapping.Count == 0)
                {
                    existing.ForEach(session.Delete);
                    continue;
                }
                if (!session.Query<AlertType>().Any(t => t.AlertTypeID == c_AlertTypeApplicationOverlappingInstallerEvidence))
                {
                    session.Save(new AlertType
                    {
                        AlertTypeID = c_AlertTypeApplicationOverlappingInstallerEvidence,
                        Name = "ApplicationOverlappingInstallerEvidence",
                        Message = "The installer evidence of this application is also evidence of: {0}."
                    });
                }
                Alert alert = existing.FirstOrDefault() ?? new Alert
                {
                    AlertTypeID = c_AlertTypeApplicationOverlappingInstallerEvidence,
                    SoftwareTitleIDNullable = id,
                    CreationDate = DateTime.UtcNow
                };
                alert.MessageArgument = String.Join(", ", overlapping);
                session.Save(alert);
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleDeleteByManySoftwareTitleIDs: the applications with their links to evidence, licences,
        /// suites, installations and custom property values.
        /// </summary>
        public void SoftwareTitleDeleteByManySoftwareTitleIDs(int[] softwareTitleIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(softwareTitleIDs ?? new int[0]);
            DeleteAll(session, session.Query<SoftwareTitleInstallerEvidence>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitleAccessEvidence>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitleWMIEvidence>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitleFileEvidence>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitleHierarchy>().Where(r => ids.Contains(r.ParentSoftwareTitleID) || ids.Contains(r.ChildSoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitleLicense>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<InstalledSoftware>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<SoftwareTitlePropertyValue>().Where(r => ids.Contains(r.SoftwareTitleID)));
            DeleteAll(session, session.Query<Alert>().Where(r => r.SoftwareTitleIDNullable != null && ids.Contains(r.SoftwareTitleIDNullable.Value)));
            DeleteAll(session, session.Query<SoftwareTitle>().Where(r => ids.Contains(r.SoftwareTitleID)));
        }

        /// <summary>
        /// dbo.SoftwareTitleRemoveOrphanedProperties: the local products (with their versions and editions) and local
        /// publishers that no application uses any more.
        /// </summary>
        public void SoftwareTitleRemoveOrphanedProperties()
        {
            XpoSession session = m_Layer.GetXpoSession();
            List<SoftwareTitle> titles = session.Query<SoftwareTitle>().ToList();
            var usedProducts = new HashSet<int>(titles.Select(t => t.SoftwareTitleProductID));
            var usedVersions = new HashSet<int>(titles.Where(t => t.SoftwareTitleVersionIDNullable != null).Select(t => t.SoftwareTitleVersionIDNullable.Value));
            var usedEditions = new HashSet<int>(titles.Where(t => t.SoftwareTitleEditionIDNullable != null).Select(t => t.SoftwareTitleEditionIDNullable.Value));
            DeleteAll(session, session.Query<SoftwareTitleVersion>().Where(v => v.IsLocal && !usedVersions.Contains(v.SoftwareTitleVersionID)));
            DeleteAll(session, session.Query<SoftwareTitleEdition>().Where(e => e.IsLocal && !usedEditions.Contains(e.SoftwareTitleEditionID)));
            DeleteAll(session, session.Query<SoftwareTitleProduct>().Where(p => p.IsLocal && !usedProducts.Contains(p.SoftwareTitleProductID)));
            var usedPublishers = new HashSet<int>(session.Query<SoftwareTitleProduct>().Select(p => p.SoftwareTitlePublisherID));
            DeleteAll(session, session.Query<SoftwareTitlePublisher>().Where(p => p.IsLocal && !usedPublishers.Contains(p.SoftwareTitlePublisherID)));
        }

        /// <summary>
        /// dbo.SoftwareLicenseProductRepairMissingCurrentSoftwareTitles: a licence whose product is left with no
        /// application of it that the licence covers takes the product's first remaining application.
        /// </summary>
        public void SoftwareLicenseProductRepairMissingCurrentSoftwareTitles()
        {
            XpoSession session = m_Layer.GetXpoSession();
            List<SoftwareTitle> titles = session.Query<SoftwareTitle>().ToList();
            List<SoftwareTitleLicense> links = session.Query<SoftwareTitleLicense>().ToList();
            foreach (SoftwareLicenseProduct product in session.Query<SoftwareLicenseProduct>().ToList().Where(p => !p.IsSoftwareTitleProductIDNull))
            {
                List<SoftwareTitle> productTitles = titles.Where(t => t.SoftwareTitleProductID == product.SoftwareTitleProductID).OrderBy(t => t.SoftwareTitleID).ToList();
                var productTitleIDs = new HashSet<int>(productTitles.Select(t => t.SoftwareTitleID));
                if (productTitles.Count == 0 || links.Any(l => l.SoftwareLicenseID == product.SoftwareLicenseID && productTitleIDs.Contains(l.SoftwareTitleID)))
                {
                    continue;
                }
                session.Save(new SoftwareTitleLicense { SoftwareLicenseID = product.SoftwareLicenseID, SoftwareTitleID = productTitles[0].SoftwareTitleID });
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleGetByPublisherNameProductNameVersionNameEditionName: the application of the names (blank
        /// names match a missing version or edition) in the operator manage state, or null.
        /// </summary>
        public SoftwareTitle SoftwareTitleGetByPublisherNameProductNameVersionNameEditionName(string publisher, string product, string version, string edition, int operatorManageStateID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            Func<string, string, bool> same = (a, b) => String.Equals((a ?? String.Empty).Trim(), (b ?? String.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
            Dictionary<int, SoftwareTitleProduct> products = session.Query<SoftwareTitleProduct>().ToDictionary(p => p.SoftwareTitleProductID);
            Dictionary<int, string> publishers = session.Query<SoftwareTitlePublisher>().ToDictionary(p => p.SoftwareTitlePublisherID, p => p.PublisherName);
            Dictionary<int, string> versions = session.Query<SoftwareTitleVersion>().ToDictionary(v => v.SoftwareTitleVersionID, v => v.VersionName);
            Dictionary<int, string> editions = session.Query<SoftwareTitleEdition>().ToDictionary(e => e.SoftwareTitleEditionID, e => e.EditionName);
            return session.Query<SoftwareTitle>().ToList().OrderBy(t => t.SoftwareTitleID).FirstOrDefault(t =>
            {
                SoftwareTitleProduct p;
                string publisherName;
                string versionName;
                string editionName;
                products.TryGetValue(t.SoftwareTitleProductID, out p);
                publishers.TryGetValue(p == null ? 0 : p.SoftwareTitlePublisherID, out publisherName);
                versions.TryGetValue(t.SoftwareTitleVersionIDNullable.GetValueOrDefault(), out versionName);
                editions.TryGetValue(t.SoftwareTitleEditionIDNullable.GetValueOrDefault(), out editionName);
                return p != null && same(p.ProductName, product) && same(publisherName, publisher) && same(versionName, version)
                    && same(editionName, edition) && (operatorManageStateID == 0 || t.OperatorManageStateID == operatorManageStateID);
            });
        }

        /// <summary>
        /// dbo.SoftwareTitleHierarchyGetManyByChildSoftwareTitleID
        /// </summary>
        public SoftwareTitleHierarchyCollection SoftwareTitleHierarchyGetManyByChildSoftwareTitleID(int[] childSoftwareTitleIDs)
        {
            var ids = new HashSet<int>(childSoftwareTitleIDs ?? new int[0]);
            return new SoftwareTitleHierarchyCollection(m_Layer.GetXpoSession().Query<SoftwareTitleHierarchy>().Where(h => ids.Contains(h.ChildSoftwareTitleID)).ToList());
        }

        /// <summary>
        /// dbo.SoftwareTitleHierarchyGetManyByParentSoftwareTitleID
        /// </summary>
        public SoftwareTitleHierarchyCollection SoftwareTitleHierarchyGetManyByParentSoftwareTitleID(int[] parentSoftwareTitleIDs)
        {
            var ids = new HashSet<int>(parentSoftwareTitleIDs ?? new int[0]);
            return new SoftwareTitleHierarchyCollection(m_Layer.GetXpoSession().Query<SoftwareTitleHierarchy>().Where(h => ids.Contains(h.ParentSoftwareTitleID)).ToList());
        }

        /// <summary>
        /// dbo.SoftwareTitleRecalculateOperatorManageState: an application left with no evidence, suite link or
        /// installation goes back from a managed state to discovered.
        /// </summary>
        public void SoftwareTitleRecalculateOperatorManageState(int[] softwareTitleIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(softwareTitleIDs ?? new int[0]);
            foreach (SoftwareTitle title in session.Query<SoftwareTitle>().Where(t => ids.Contains(t.SoftwareTitleID)).ToList())
            {
                int id = title.SoftwareTitleID;
                bool recognised = session.Query<SoftwareTitleInstallerEvidence>().Any(l => l.SoftwareTitleID == id)
                    || session.Query<SoftwareTitleAccessEvidence>().Any(l => l.SoftwareTitleID == id)
                    || session.Query<SoftwareTitleFileEvidence>().Any(l => l.SoftwareTitleID == id)
                    || session.Query<SoftwareTitleWMIEvidence>().Any(l => l.SoftwareTitleID == id)
                    || session.Query<SoftwareTitleHierarchy>().Any(h => h.ParentSoftwareTitleID == id || h.ChildSoftwareTitleID == id)
                    || session.Query<InstalledSoftware>().Any(i => i.SoftwareTitleID == id);
                if (!recognised && title.OperatorManageStateID == (int)OperatorManageStates.Deployed)
                {
                    title.OperatorManageStateID = (int)OperatorManageStates.Discovered;
                }
            }
        }

        /// <summary>
        /// dbo.SoftwareTitleSuiteRecalculateMinNumberApps: a suite needs no more member applications than it has.
        /// </summary>
        public void SoftwareTitleSuiteRecalculateMinNumberApps(int[] softwareTitleIDs)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(softwareTitleIDs ?? new int[0]);
            foreach (SoftwareTitle suite in session.Query<SoftwareTitle>().Where(t => ids.Contains(t.SoftwareTitleID) && t.MinNumberApps != null).ToList())
            {
                int id = suite.SoftwareTitleID;
                int members = session.Query<SoftwareTitleHierarchy>().Count(h => h.ParentSoftwareTitleID == id);
                suite.MinNumberApps = members == 0 ? (int?)null : Math.Min(suite.MinNumberApps.Value, members);
            }
        }

        /// <summary>
        /// dbo.InstallerEvidenceInfoGetManyBySoftwareTitle: the installer evidence links of the applications.
        /// </summary>
        public SoftwareTitleInstallerEvidenceCollection InstallerEvidenceInfoGetManyBySoftwareTitle(SoftwareTitleInstallerEvidenceTable table, int[] softwareTitleIDs)
        {
            var ids = new HashSet<int>(softwareTitleIDs ?? new int[0]);
            return new SoftwareTitleInstallerEvidenceCollection(m_Layer.GetXpoSession().Query<SoftwareTitleInstallerEvidence>().Where(l => ids.Contains(l.SoftwareTitleID)).ToList());
        }

        /// <summary>
        /// dbo.InstallerEvidenceRecalculateOperatorManageState: the applications still linked to the evidence have
        /// their state recalculated.
        /// </summary>
        public void InstallerEvidenceRecalculateOperatorManageState(int[] installerEvidenceIDs)
        {
            var ids = new HashSet<int>(installerEvidenceIDs ?? new int[0]);
            SoftwareTitleRecalculateOperatorManageState(m_Layer.GetXpoSession().Query<SoftwareTitleInstallerEvidence>()
                .Where(l => ids.Contains(l.InstallerEvidenceID)).Select(l => l.SoftwareTitleID).Distinct().ToArray());
        }

        private static void DeleteAll<T>(XpoSession session, IEnumerable<T> rows)
        {
            foreach (T row in rows.ToList())
            {
                session.Delete(row);
            }
        }
    }
}
