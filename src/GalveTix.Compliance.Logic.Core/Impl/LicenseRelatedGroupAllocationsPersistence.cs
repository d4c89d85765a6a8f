using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the enterprise group assignments of licences.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPersistence
    {
        private readonly XpoSession m_Session;

        public LicenseRelatedGroupAllocationsPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The entitlements that the licences assign to enterprise groups.
        /// </summary>
        public LicenseRelatedGroupAllocationsPropertyAdapter GetGroupAllocations(int[] licenseIDs, int licenseTypeID, int groupAllocationTypeID)
        {
            var adapter = new LicenseRelatedGroupAllocationsPropertyAdapter(licenseIDs, licenseTypeID, groupAllocationTypeID);
            adapter.GroupAllocations.AccessAllowed = ComplianceRights.HasAccess("CMLicenses", new[] { "modify" });
            adapter.GroupAllocations.GroupAllocationCollection.AddRange(
                m_Session.Query<SoftwareLicenseGroupAllocationExInfo>().Where(g => licenseIDs.Contains(g.SoftwareLicenseID)));
            adapter.GroupAllocations.GroupHistoryCollection.AddRange(
                m_Session.Query<SoftwareLicenseGroupAssignmentHistory>().Where(h => licenseIDs.Contains(h.SoftwareLicenseID)));
            return adapter;
        }

        /// <summary>
        /// Sets the entitlements that each licence assigns to each group listed, removes the groups left with none,
        /// and writes the new history entries.
        /// </summary>
        public void SaveGroupAllocations(LicenseRelatedGroupAllocationsPropertyAdapter adapter)
        {
            foreach (int licenseID in adapter.LicenseIDs)
            {
                SaveGroupAllocations(adapter, licenseID);
            }
        }

        /// <summary>
        /// Saves the assignments of the one licence; the licence ID of each assignment and history entry is the licence's.
        /// </summary>
        public void SaveGroupAllocations(LicenseRelatedGroupAllocationsPropertyAdapter adapter, int licenseID)
        {
            foreach (SoftwareLicenseGroupAllocationExInfo allocation in adapter.GroupAllocations.GroupAllocationCollection)
            {
                SoftwareLicenseGroupAllocationExInfo stored = ReferenceEquals(m_Session.GetObjectByKey<SoftwareLicenseGroupAllocationExInfo>(allocation.SoftwareLicenseGroupAllocationExInfoID), allocation)
                    ? allocation
                    : m_Session.Query<SoftwareLicenseGroupAllocationExInfo>().FirstOrDefault(g => g.SoftwareLicenseID == licenseID && g.GroupExID == allocation.GroupExID);
                if (allocation.Allocated <= 0 || allocation.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    if (stored != null)
                    {
                        m_Session.Delete(stored);
                    }
                    continue;
                }
                stored = stored ?? new SoftwareLicenseGroupAllocationExInfo(allocation.GroupExID) { SoftwareLicenseID = licenseID };
                stored.Allocated = allocation.Allocated;
                m_Session.Save(stored);
            }
            foreach (SoftwareLicenseGroupAssignmentHistory history in adapter.GroupAllocations.GroupHistoryCollection.Where(h => h.SoftwareLicenseGroupAssignmentHistoryID == 0))
            {
                history.SoftwareLicenseID = licenseID;
                m_Session.Save(history);
            }
        }
    }
}
