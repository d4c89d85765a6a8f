using System;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the entitlements that a licence assigns to an enterprise group.
    /// </summary>
    public class LicenseEnterpriseEntitlementHistory
    {
        public string GroupExID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareLicenseGroupAssignmentHistoryID { get; set; }

        public DateTime HistoryDate { get; set; }

        public int SoftwareLicenseGroupAssignmentHistoryTypeID { get; set; }

        /// <summary>
        /// The entitlements added to the group (negative where taken from it).
        /// </summary>
        public int NumberAdded { get; set; }

        /// <summary>
        /// The entitlements assigned to the group after the change.
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// The group the entitlements were transferred from (or to, where taken from this group).
        /// </summary>
        public int FromGroupExID { get; set; }

        public string Comments { get; set; }
    }
}
