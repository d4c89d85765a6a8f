/*
 * Builds the property adapter for an application from its stored row and the rows around it, and
 * writes an adapter back to one new application, to one existing application, or to several at
 * once. Loading fills the adapter with copies of the stored title, version and edition, so that
 * edits made through the adapter do not touch the session's rows. Saving resolves the publisher,
 * then the product under it, then the version and edition under that product, by ID or by trimmed
 * name, and creates local rows when no name matches. It then writes the plain values and
 * recomputes the full name. After the title is saved, it writes the evidence, suite, licence and
 * custom-value links and records history for a fixed set of values. The public Save ends by
 * reloading the adapter, so callers get back the stored state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves applications (software titles) through their property adapters: the title with its publisher,
    /// product, version and edition, its evidence, suite and licence links and custom property values; records
    /// their history.
    /// </summary>
    public class SoftwareTitleAdapterPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public SoftwareTitleAdapterPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_Session = databaseLayer.GetXpoSession();
            // History entries are keyed by application ID.
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareTitle");
        }

        /// <summary>
        /// The properties of the application, or of the first of several applications edited at once, or those of a
        /// new application where no key is given.
        /// </summary>
        public SoftwareTitlePropertyAdapter GetPropertyAdapter(params int[] keys)
        {
            // A new application is not stored here. It starts with ID 0, with both its action and
            // its manage state set to Discovered.
            if (keys == null || keys.Length == 0)
            {
                return Load(new SoftwareTitle { SoftwareTitleActionID = (int)SoftwareTitleAction.Discovered, OperatorManageStateID = (int)OperatorManageStates.Discovered });
            }
            // Only the first key is loaded. Further keys only turn the adapter into a multi-edit.
            SoftwareTitle title = m_Session.GetObjectByKey<SoftwareTitle>(keys[0]);
            if (title == null)
            {
                throw new InvalidOperationException("There is no application " + keys[0] + ".");
            }
            SoftwareTitlePropertyAdapter adapter = Load(title);
            // Save reads this flag to decide whether values are merged per application.
            adapter.IsMultiEdit = keys.Length > 1;
            return adapter;
        }

        /// <summary>
        /// Creates the application where no key is given, else writes the adapter's values to each application (those
        /// that the multi-edit changed, to each of several applications); the
        /// adapter comes back as the (first) application now stands, with the keys of its product, version and edition.
        /// </summary>
        /// <returns>The ID of the (first) application saved.</returns>
        public int Save(ref SoftwareTitlePropertyAdapter adapter, params int[] keys)
        {
            Ensure.ArgumentNotNull("adapter", adapter);
            if (keys == null || keys.Length == 0)
            {
                // The new ID becomes the key, so the reload below loads the application just
                // created.
                keys = new[] { Save(adapter, null) };
            }
            else
            {
                // The baseline is taken before the loop, because the loop writes the first
                // application first. Without the copy, later applications would be compared
                // against values already overwritten.
                SoftwareTitle shown = adapter.IsMultiEdit ? Copy(m_Session.GetObjectByKey<SoftwareTitle>(keys[0])) : null;
                foreach (int key in keys)
                {
                    Save(adapter, m_Session.GetObjectByKey<SoftwareTitle>(key), shown);
                }
            }
            // The reload replaces the caller's adapter and sets the multi-edit flag again from the
            // number of keys.
            adapter = GetPropertyAdapter(keys);
            return keys[0];
        }

        private SoftwareTitlePropertyAdapter Load(SoftwareTitle title)
        {
            int id = title.SoftwareTitleID;
            // A new application (ID 0) gets all property definitions but no values.
            var adapter = new SoftwareTitlePropertyAdapter(
                m_Session.Query<SoftwareTitleProperty>().ToList(),
                m_Session.Query<SoftwareTitlePropertyValue>().Where(v => id != 0 && v.SoftwareTitleID == id).ToList());
            adapter.SoftwareTitleID = id;
            adapter.IsNew = id == 0;
            // A copy, so that edits through the adapter leave the session's row unchanged until
            // Save.
            adapter.SoftwareTitle = Copy(title);
            SoftwareTitleProduct product = m_Session.GetObjectByKey<SoftwareTitleProduct>(title.SoftwareTitleProductID);
            adapter.SoftwareTitlePublisher = product == null ? null : m_Session.GetObjectByKey<SoftwareTitlePublisher>(product.SoftwareTitlePublisherID);
            // Without a stored product, the adapter gets an empty product info marked local.
            adapter.SoftwareTitleProduct = product == null
                ? new SoftwareTitleProductInfo { IsLocal = true }
                : new SoftwareTitleProductInfo
                {
                    SoftwareTitleProductID = product.SoftwareTitleProductID,
                    ProductName = product.ProductName,
                    SoftwareTitlePublisherID = product.SoftwareTitlePublisherID,
                    PublisherName = adapter.SoftwareTitlePublisher == null ? null : adapter.SoftwareTitlePublisher.PublisherName,
                    IsLocal = product.IsLocal
                };
            adapter.SoftwareTitleVersion = title.SoftwareTitleVersionIDNullable == null ? null : Copy(m_Session.GetObjectByKey<SoftwareTitleVersion>(title.SoftwareTitleVersionIDNullable.Value));
            adapter.SoftwareTitleEdition = title.SoftwareTitleEditionIDNullable == null ? null : Copy(m_Session.GetObjectByKey<SoftwareTitleEdition>(title.SoftwareTitleEditionIDNullable.Value));
            int productID = title.SoftwareTitleProductID;
            // These lists hold the product's versions and editions in weight order, and are empty
            // for product ID 0.
            adapter.SoftwareTitleVersionList = new SoftwareTitleVersionCollection(m_Session.Query<SoftwareTitleVersion>().Where(v => productID != 0 && v.SoftwareTitleProductID == productID).OrderBy(v => v.VersionWeight).ToList());
            adapter.SoftwareTitleEditionList = new SoftwareTitleEditionCollection(m_Session.Query<SoftwareTitleEdition>().Where(e => productID != 0 && e.SoftwareTitleProductID == productID).OrderBy(e => e.EditionWeight).ToList());
            adapter.SoftwareTitleName = title.SoftwareTitleName;
            adapter.SoftwareTitleActionID = title.SoftwareTitleActionID;
            adapter.SoftwareTitleClassificationID = title.SoftwareTitleClassificationID;
            adapter.Comments = title.Comments;
            adapter.SoftwareTitleInfo = new SoftwareTitleInfo
            {
                SoftwareTitleID = id,
                FullName = title.FullName,
                UpdatedByARL = title.UpdatedByARL,
                Extended = title.Extended,
                IsLocked = title.IsLocked,
                WelrotecID = title.WelrotecID,
                Installed = m_Session.Query<InstalledSoftware>().Count(i => id != 0 && i.SoftwareTitleID == id)
            };
            GroupEx category = title.CategoryGroupExID == null ? null : m_Session.Query<GroupEx>().FirstOrDefault(g => g.GroupExID == title.CategoryGroupExID);
            // A missing or unset category becomes a GroupEx built with -1, and the info's category
            // path becomes null.
            adapter.Category = category ?? new GroupEx(-1);
            adapter.SoftwareTitleInfo.Category = category == null ? null : category.Path;
            adapter.SoftwareTitleReleaseDate = title.ReleaseDate;
            adapter.SoftwareTitleSupportedUntilDate = title.SupportedUntilDate;
            adapter.SoftwareTitleExtendedSupportUntilDate = title.ExtendedSupportUntilDate;
            adapter.SoftwareTitleStartOfLifeDate = title.StartOfLifeDate;
            adapter.SoftwareTitleEndOfSalesDate = title.EndOfSalesDate;
            adapter.SoftwareTitleEndOfLifeDate = title.EndOfLifeDate;
            adapter.SoftwareTitleEOSL = new SoftwareTitleEOSL
            {
                SoftwareTitleID = id,
                ReleaseDateNullable = title.ReleaseDate,
                SupportedUntilNullable = title.SupportedUntilDate,
                ExtendedSupportUntilNullable = title.ExtendedSupportUntilDate,
                StartOfLifeDateNullable = title.StartOfLifeDate,
                EndOfSalesDateNullable = title.EndOfSalesDate,
                EndOfLifeDateNullable = title.EndOfLifeDate
            };
            adapter.SoftwareTitleEx = new SoftwareTitleEx
            {
                SoftwareTitleID = id,
                HasCustomEndOfSupportLife = title.HasCustomEndOfSupportLife,
                CustomEndOfSupportLifeDateNullable = title.CustomEndOfSupportLifeDate
            };
            adapter.IsMonitoringSessions = title.IsMonitoringSessions;
            adapter.IsMonitoringActiveTime = title.IsMonitoringActiveTime;
            adapter.UsageSessions = title.UsageSessions;
            adapter.UsageActiveTime = title.UsageActiveTime;
            adapter.UsagePeriod = title.UsagePeriod;
            adapter.AutoManageLicensePriority = title.AutoManageLicensePriority;
            adapter.IsSuiteTypeLocked = title.IsSuiteTypeLocked;
            // One query serves both directions. Rows where this application is the parent give its
            // suite members, and rows where it is the child give the suites it belongs to.
            List<SoftwareTitleHierarchy> hierarchy = m_Session.Query<SoftwareTitleHierarchy>().Where(h => id != 0 && (h.ParentSoftwareTitleID == id || h.ChildSoftwareTitleID == id)).ToList();
            adapter.SoftwareSuiteSummary = new SoftwareSuiteSummary
            {
                MinNumberApps = title.MinNumberApps,
                MinNumberAppsDefault = title.MinNumberApps,
                SoftwareSuiteAppEvidences = new SoftwareSuiteAppEvidenceInfoCollection(hierarchy.Where(h => h.ParentSoftwareTitleID == id)
                    .Select(h => new SoftwareSuiteAppEvidenceInfo(h.ChildSoftwareTitleID) { IsMandatory = h.IsMandatory }))
            };
            adapter.SoftwareTitleMembership = new SoftwareTitleMembershipInfoCollection(hierarchy.Where(h => h.ChildSoftwareTitleID == id)
                .Select(h => new SoftwareTitleMembershipInfo(h.ParentSoftwareTitleID) { IsMandatory = h.IsMandatory }));
            return adapter;
        }

        /// <summary>
        /// A copy of a stored row, as the database hands out a row it reads: the edit strategy writes the version and
        /// edition names it is given into the adapter's rows before they are looked up, which must not rename the
        /// rows that the product's other applications share.
        /// </summary>
        private static T Copy<T>(T row) where T : class, new()
        {
            // Null passes through, so an unset version or edition stays null.
            return row == null ? null : RowCopy.Of(row);
        }

        /// <summary>
        /// Writes the adapter's values to the application, or creates it where none is given. In a multi-edit
        /// (<paramref name="shown"/>, the first application as the edit showed it), a plain value that the edit left as
        /// shown stays the application's own; product, version and edition follow the adapter's modified properties.
        /// </summary>
        private int Save(SoftwareTitlePropertyAdapter adapter, SoftwareTitle title, SoftwareTitle shown = null)
        {
            bool isNew = title == null;
            // Values captured before any change, compared afterwards for history. A new
            // application has none.
            Dictionary<string, object> before = isNew ? null : Values(title);
            if (isNew)
            {
                title = new SoftwareTitle();
            }
            // A new application or a single edit always resolves product, version and edition. A
            // multi-edit resolves only those named in ModifiedProperties.
            bool all = isNew || !adapter.IsMultiEdit;
            var modified = new HashSet<string>(adapter.ModifiedProperties ?? new string[0]);
            if (all || modified.Contains("SoftwareTitleProduct") || modified.Contains("SoftwareTitlePublisher"))
            {
                // The publisher is resolved first because products are looked up under a publisher
                // ID.
                title.SoftwareTitleProductID = EnsureProduct(adapter.SoftwareTitleProduct, EnsurePublisher(adapter.SoftwareTitlePublisher));
            }
            if (all || modified.Contains("SoftwareTitleVersion"))
            {
                // The version is resolved under the product just set, as are the edition's below.
                title.SoftwareTitleVersionIDNullable = EnsureVersion(title.SoftwareTitleProductID, adapter.SoftwareTitleVersion);
            }
            if (all || modified.Contains("SoftwareTitleEdition"))
            {
                title.SoftwareTitleEditionIDNullable = EnsureEdition(title.SoftwareTitleProductID, adapter.SoftwareTitleEdition);
            }
            // In a multi-edit, this snapshot is taken after product, version and edition are set
            // but before the plain values. Restoring from it therefore keeps the resolved IDs.
            SoftwareTitle own = shown == null ? null : Copy(title);
            title.SoftwareTitleName = adapter.SoftwareTitleName;
            title.SoftwareTitleActionID = adapter.SoftwareTitleActionID;
            // The manage state comes from the adapter's row when that row gives a nonzero state.
            // Otherwise a new application takes its action ID, and an existing one keeps its own
            // state.
            if (adapter.SoftwareTitle != null && adapter.SoftwareTitle.OperatorManageStateID != 0)
            {
                title.OperatorManageStateID = adapter.SoftwareTitle.OperatorManageStateID;
            }
            else if (isNew)
            {
                title.OperatorManageStateID = adapter.SoftwareTitleActionID;
            }
            title.SoftwareTitleClassificationID = adapter.SoftwareTitleClassificationID;
            title.Comments = adapter.Comments;
            title.CategoryGroupExID = adapter.Category == null ? null : adapter.Category.GroupExID;
            title.ReleaseDate = adapter.SoftwareTitleReleaseDate;
            title.SupportedUntilDate = adapter.SoftwareTitleSupportedUntilDate;
            title.ExtendedSupportUntilDate = adapter.SoftwareTitleExtendedSupportUntilDate;
            title.StartOfLifeDate = adapter.SoftwareTitleStartOfLifeDate;
            title.EndOfSalesDate = adapter.SoftwareTitleEndOfSalesDate;
            title.EndOfLifeDate = adapter.SoftwareTitleEndOfLifeDate;
            title.HasCustomEndOfSupportLife = adapter.SoftwareTitleEx.HasCustomEndOfSupportLife;
            title.CustomEndOfSupportLifeDate = adapter.SoftwareTitleEx.CustomEndOfSupportLifeDateNullable;
            title.IsMonitoringSessions = adapter.IsMonitoringSessions;
            title.IsMonitoringActiveTime = adapter.IsMonitoringActiveTime;
            title.UsageSessions = adapter.UsageSessions;
            title.UsageActiveTime = adapter.UsageActiveTime;
            title.UsagePeriod = adapter.UsagePeriod;
            title.AutoManageLicensePriority = adapter.AutoManageLicensePriority;
            // A null minimum keeps the stored value.
            if (adapter.SoftwareSuiteSummary != null && adapter.SoftwareSuiteSummary.MinNumberApps != null)
            {
                title.MinNumberApps = adapter.SoftwareSuiteSummary.MinNumberApps;
            }
            // These two flags are set only when the application is created.
            if (isNew)
            {
                title.UpdatedByARL = adapter.SoftwareTitleInfo != null && adapter.SoftwareTitleInfo.UpdatedByARL;
                title.IsLocked = adapter.SoftwareTitleInfo != null && adapter.SoftwareTitleInfo.IsLocked;
            }
            if (shown != null)
            {
                // Each column whose written value still equals the first application's shown value
                // is put back to this application's own value. Example: A has Comments "x" and B
                // has "y". Leaving "x" unchanged keeps B at "y", while typing "z" sets both to
                // "z".
                RowCopy.Into(own, title, column => Equals(column.GetValue(title), column.GetValue(shown)));
            }
            // The full name is worked out after the restore, so it reflects the final product,
            // version and edition.
            title.FullName = FullName(title);
            m_Session.Save(title);
            int id = title.SoftwareTitleID;

            // Links need the application's ID, so they are written after the title is saved.
            SaveLinks(id, adapter);
            if (isNew)
            {
                m_History.Write(id, "Created");
            }
            else
            {
                Dictionary<string, object> after = Values(title);
                // One Updated entry is written for each value in Values that changed. Example:
                // Comments going from "a" to "b" gives one entry with old "a" and new "b". Other
                // columns are not recorded.
                foreach (KeyValuePair<string, object> value in before.Where(v => !Equals(v.Value, after[v.Key])))
                {
                    m_History.Write(id, "Updated", value.Key, value.Value, after[value.Key]);
                }
            }
            return id;
        }

        private void SaveLinks(int id, SoftwareTitlePropertyAdapter adapter)
        {
            foreach (InstallerEvidenceSoftwareTitleLinkInfo link in adapter.InstallerEvidenceInfos ?? new InstallerEvidenceSoftwareTitleLinkInfoCollection())
            {
                int evidenceID = link.InstallerEvidenceID;
                Link(m_Session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.SoftwareTitleID == id && l.InstallerEvidenceID == evidenceID), link.Remove,
                    () => new SoftwareTitleInstallerEvidence { SoftwareTitleID = id, InstallerEvidenceID = evidenceID });
            }
            foreach (AccessEvidenceSoftwareTitleLinkInfo link in adapter.AccessEvidenceInfos ?? new AccessEvidenceSoftwareTitleLinkInfoCollection())
            {
                int evidenceID = link.AccessEvidenceID;
                Link(m_Session.Query<SoftwareTitleAccessEvidence>().Where(l => l.SoftwareTitleID == id && l.AccessEvidenceID == evidenceID), link.Remove,
                    () => new SoftwareTitleAccessEvidence { SoftwareTitleID = id, AccessEvidenceID = evidenceID });
            }
            foreach (WMIEvidenceSoftwareTitleLinkInfo link in adapter.WMIEvidenceInfos ?? new WMIEvidenceSoftwareTitleLinkInfoCollection())
            {
                int evidenceID = link.WMIEvidenceID;
                // WMI links are also removed when their info is marked deleted.
                Link(m_Session.Query<SoftwareTitleWMIEvidence>().Where(l => l.SoftwareTitleID == id && l.WMIEvidenceID == evidenceID),
                    link.Remove || link.ModifyState == DatabaseObject.ModifyStates.Deleted,
                    () => new SoftwareTitleWMIEvidence { SoftwareTitleID = id, WMIEvidenceID = evidenceID });
            }
            if (adapter.FileEvidenceExistenceRuleInfo != null && adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks != null)
            {
                foreach (FileEvidenceSoftwareTitleLinkInfo link in adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks)
                {
                    int evidenceID = link.FileEvidenceID;
                    int rule = link.EvidenceExistenceRuleID;
                    SoftwareTitleFileEvidence row = Link(m_Session.Query<SoftwareTitleFileEvidence>().Where(l => l.SoftwareTitleID == id && l.FileEvidenceID == evidenceID), link.Remove,
                        () => new SoftwareTitleFileEvidence { SoftwareTitleID = id, FileEvidenceID = evidenceID });
                    // A removed link returns no row. Otherwise the row takes the link's existence
                    // rule.
                    if (row != null)
                    {
                        row.EvidenceExistenceRuleID = rule;
                    }
                }
            }
            foreach (SoftwareSuiteAppEvidenceInfo member in adapter.SoftwareSuiteSummary == null ? new SoftwareSuiteAppEvidenceInfoCollection() : adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences ?? new SoftwareSuiteAppEvidenceInfoCollection())
            {
                // Here this application is the suite, that is, the parent.
                SaveHierarchy(id, member.SoftwareTitleID, member.ModifyState, member.IsMandatory);
            }
            foreach (SoftwareTitleMembershipInfo suite in adapter.SoftwareTitleMembership ?? new SoftwareTitleMembershipInfoCollection())
            {
                // Here this application is the member, that is, the child.
                SaveHierarchy(suite.SoftwareTitleID, id, suite.ModifyState, suite.IsMandatory);
            }
            foreach (SoftwareTitleRelatedLicensesPropertyAdapter licenses in adapter.ModifiedChildPropertyAdapters.OfType<SoftwareTitleRelatedLicensesPropertyAdapter>())
            {
                // Each modified licence adapter is saved through its own persistence, sharing this
                // session.
                new SoftwareTitleRelatedLicensesPersistence(m_Session).Save(id, licenses.RelatedLicenses);
            }
            foreach (SoftwareTitlePropertyValue value in adapter.SoftwareTitlePropertyValueCollection ?? new SoftwareTitlePropertyValueCollection())
            {
                int propertyID = value.SoftwareTitlePropertyID;
                // There is one value row per application and property: the stored one is updated,
                // or a new one is made.
                SoftwareTitlePropertyValue stored = m_Session.Query<SoftwareTitlePropertyValue>().FirstOrDefault(v => v.SoftwareTitleID == id && v.SoftwareTitlePropertyID == propertyID)
                    ?? new SoftwareTitlePropertyValue { SoftwareTitleID = id, SoftwareTitlePropertyID = propertyID };
                stored.PropertyValue = value.PropertyValue;
                m_Session.Save(stored);
            }
        }

        private void SaveHierarchy(int parentID, int childID, DatabaseObject.ModifyStates state, bool isMandatory)
        {
            SoftwareTitleHierarchy row = m_Session.Query<SoftwareTitleHierarchy>().FirstOrDefault(h => h.ParentSoftwareTitleID == parentID && h.ChildSoftwareTitleID == childID);
            // A deleted state removes the row if there is one.
            if (state == DatabaseObject.ModifyStates.Deleted)
            {
                if (row != null)
                {
                    m_Session.Delete(row);
                }
                return;
            }
            // A missing row is created only for a state other than Unchanged. An existing row
            // takes the mandatory flag.
            if (row == null && state != DatabaseObject.ModifyStates.Unchanged)
            {
                row = new SoftwareTitleHierarchy { ParentSoftwareTitleID = parentID, ChildSoftwareTitleID = childID };
            }
            if (row != null)
            {
                row.IsMandatory = isMandatory;
                m_Session.Save(row);
            }
        }

        private T Link<T>(IEnumerable<T> existing, bool remove, Func<T> create)
        {
            // Only the first matching row is used. Removing returns the type's default so that
            // callers skip further edits.
            T row = existing.FirstOrDefault();
            if (remove)
            {
                if (row != null)
                {
                    m_Session.Delete(row);
                }
                return default(T);
            }
            if (row == null)
            {
                row = create();
                m_Session.Save(row);
            }
            return row;
        }

        private int? EnsurePublisher(SoftwareTitlePublisher publisher)
        {
            if (publisher == null)
            {
                return null;
            }
            // A stored ID wins. Otherwise the publisher is matched by its trimmed name, ignoring
            // case, and a blank name gives no publisher.
            if (publisher.SoftwareTitlePublisherID != 0 && m_Session.GetObjectByKey<SoftwareTitlePublisher>(publisher.SoftwareTitlePublisherID) != null)
            {
                return publisher.SoftwareTitlePublisherID;
            }
            string name = (publisher.PublisherName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                return null;
            }
            SoftwareTitlePublisher stored = m_Session.Query<SoftwareTitlePublisher>().FirstOrDefault(p => String.Equals(p.PublisherName, name, StringComparison.OrdinalIgnoreCase));
            if (stored == null)
            {
                // An unmatched name creates a local publisher.
                stored = new SoftwareTitlePublisher(name) { IsLocal = true };
                m_Session.Save(stored);
            }
            return stored.SoftwareTitlePublisherID;
        }

        private int EnsureProduct(SoftwareTitleProductInfo product, int? publisherID)
        {
            if (product != null && product.SoftwareTitleProductID != 0)
            {
                SoftwareTitleProduct known = m_Session.GetObjectByKey<SoftwareTitleProduct>(product.SoftwareTitleProductID);
                // The known product is kept only when its publisher is still the resolved one.
                // Example: product 7 under publisher 3 with the adapter now giving publisher 5 is
                // looked up by name under 5, and created there if absent.
                if (known != null && known.SoftwareTitlePublisherIDNullable == publisherID)
                {
                    return known.SoftwareTitleProductID;
                }
            }
            // A blank name is still matched and created, as an empty product name.
            string name = product == null ? string.Empty : (product.ProductName ?? string.Empty).Trim();
            SoftwareTitleProduct stored = m_Session.Query<SoftwareTitleProduct>()
                .FirstOrDefault(p => p.SoftwareTitlePublisherIDNullable == publisherID && String.Equals(p.ProductName, name, StringComparison.OrdinalIgnoreCase));
            if (stored == null)
            {
                stored = new SoftwareTitleProduct { ProductName = name, SoftwareTitlePublisherIDNullable = publisherID, IsLocal = true };
                m_Session.Save(stored);
            }
            return stored.SoftwareTitleProductID;
        }

        private int? EnsureVersion(int productID, SoftwareTitleVersion version)
        {
            string name = version == null ? string.Empty : (version.VersionName ?? string.Empty).Trim();
            // A blank version name leaves the application without a version.
            if (name.Length == 0)
            {
                return null;
            }
            List<SoftwareTitleVersion> versions = m_Session.Query<SoftwareTitleVersion>().Where(v => v.SoftwareTitleProductID == productID).ToList();
            SoftwareTitleVersion stored = versions.FirstOrDefault(v => String.Equals(v.VersionName, name, StringComparison.OrdinalIgnoreCase));
            if (stored == null)
            {
                // A new version goes after the product's others. Example: weights 1, 2 and 5 give
                // 6, and a product with no versions gives 1.
                stored = new SoftwareTitleVersion { SoftwareTitleProductID = productID, VersionName = name, IsLocal = true, VersionWeight = versions.Select(v => v.VersionWeight).DefaultIfEmpty(0).Max() + 1 };
                m_Session.Save(stored);
            }
            return stored.SoftwareTitleVersionID;
        }

        private int? EnsureEdition(int productID, SoftwareTitleEdition edition)
        {
            string name = edition == null ? string.Empty : (edition.EditionName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                // A blank edition name leaves the application without an edition.
                return null;
            }
            List<SoftwareTitleEdition> editions = m_Session.Query<SoftwareTitleEdition>().Where(e => e.SoftwareTitleProductID == productID).ToList();
            SoftwareTitleEdition stored = editions.FirstOrDefault(e => String.Equals(e.EditionName, name, StringComparison.OrdinalIgnoreCase));
            if (stored == null)
            {
                // A new edition's weight is one above the product's highest, or 1 when it has
                // none.
                stored = new SoftwareTitleEdition { SoftwareTitleProductID = productID, EditionName = name, IsLocal = true, EditionWeight = editions.Select(e => e.EditionWeight).DefaultIfEmpty(0).Max() + 1 };
                m_Session.Save(stored);
            }
            return stored.SoftwareTitleEditionID;
        }

        /// <summary>
        /// The application's full name: its publisher's, product's, version's and edition's names.
        /// </summary>
        private string FullName(SoftwareTitle title)
        {
            SoftwareTitleProduct product = m_Session.GetObjectByKey<SoftwareTitleProduct>(title.SoftwareTitleProductID);
            // The publisher is looked up only when the product has one set.
            SoftwareTitlePublisher publisher = product == null || product.SoftwareTitlePublisherIDNullable == null ? null : m_Session.GetObjectByKey<SoftwareTitlePublisher>(product.SoftwareTitlePublisherID);
            SoftwareTitleVersion version = title.SoftwareTitleVersionIDNullable == null ? null : m_Session.GetObjectByKey<SoftwareTitleVersion>(title.SoftwareTitleVersionIDNullable.Value);
            SoftwareTitleEdition edition = title.SoftwareTitleEditionIDNullable == null ? null : m_Session.GetObjectByKey<SoftwareTitleEdition>(title.SoftwareTitleEditionIDNullable.Value);
            // Blank parts are dropped. Example: publisher "P", product "Q", no version and edition
            // "E" give "P Q E".
            return String.Join(" ", new[]
            {
                publisher == null ? null : publisher.PublisherName,
                product == null ? null : product.ProductName,
                version == null ? null : version.VersionName,
                edition == null ? null : edition.EditionName
            }.Where(n => !String.IsNullOrWhiteSpace(n)));
        }

        private static Dictionary<string, object> Values(SoftwareTitle title)
        {
            // Only these seven values are compared for history.
            return new Dictionary<string, object>
            {
                { "FullName", title.FullName },
                { "SoftwareTitleName", title.SoftwareTitleName },
                { "SoftwareTitleActionID", title.SoftwareTitleActionID },
                { "SoftwareTitleClassificationID", title.SoftwareTitleClassificationID },
                { "Comments", title.Comments },
                { "CategoryGroupExID", title.CategoryGroupExID },
                { "EndOfLifeDate", title.EndOfLifeDate }
            };
        }
    }
}
