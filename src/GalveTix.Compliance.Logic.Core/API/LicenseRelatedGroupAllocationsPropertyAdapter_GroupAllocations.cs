using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Part of LicenseRelatedGroupAllocationsPropertyAdapter: group allocations.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations
    {
        public bool AccessAllowed { get; set; }

        public SoftwareLicenseGroupAssignmentHistoryCollection GroupHistoryCollection { get; set; }
    }
}
