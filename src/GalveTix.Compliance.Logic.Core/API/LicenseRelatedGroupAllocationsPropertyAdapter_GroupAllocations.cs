using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Part of LicenseRelatedGroupAllocationsPropertyAdapter: the entitlements assigned to each group and the history of the changes.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations
    {
        public LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations()
        {
            GroupAllocationCollection = new List<SoftwareLicenseGroupAllocationExInfo>();
            GroupHistoryCollection = new SoftwareLicenseGroupAssignmentHistoryCollection();
        }

        /// <summary>
        /// Whether the signed-in operator may change the assignments.
        /// </summary>
        public bool AccessAllowed { get; set; }

        /// <summary>
        /// The entitlements assigned to each group; a save sets each group's count, and removes the groups with none.
        /// </summary>
        public List<SoftwareLicenseGroupAllocationExInfo> GroupAllocationCollection { get; set; }

        /// <summary>
        /// The history entries that a save writes.
        /// </summary>
        public SoftwareLicenseGroupAssignmentHistoryCollection GroupHistoryCollection { get; set; }
    }
}
