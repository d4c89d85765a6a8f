/*
 * One row assigning a number of a licence's entitlements to an enterprise group, keyed by a number
 * the database generates.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The entitlements of a licence assigned to one enterprise group.
    /// </summary>
    public class SoftwareLicenseGroupAllocationExInfo : DatabaseObject
    {
        public SoftwareLicenseGroupAllocationExInfo()
        {
        }

        /// <summary>
        /// Sets only the group; Allocated and SoftwareLicenseID stay 0 until the caller assigns
        /// them.
        /// </summary>
        public SoftwareLicenseGroupAllocationExInfo(string groupExID)
        {
            GroupExID = groupExID;
        }

        [Key(true)]
        public int SoftwareLicenseGroupAllocationExInfoID { get; set; }

        public int Allocated { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string GroupExID { get; set; }
    }
}
