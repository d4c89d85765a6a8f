/*
 * One history row per change to a licence's enterprise group assignments, holding the groups
 * involved, the count added, a total, a change type ID, comments and a date.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the enterprise groups that a licence is assigned to.
    /// </summary>
    public class SoftwareLicenseGroupAssignmentHistory : DatabaseObject
    {
        /// <summary>
        /// Key(true) lets the database generate the key when the row is inserted.
        /// </summary>
        [Key(true)]
        public int SoftwareLicenseGroupAssignmentHistoryID { get; set; }

        public string Comments { get; set; }

        public int FromGroupExID { get; set; }

        public string GroupExID { get; set; }

        public DateTime HistoryDate { get; set; }

        public int NumberAdded { get; set; }

        public int SoftwareLicenseGroupAssignmentHistoryTypeID { get; set; }

        public int Total { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
