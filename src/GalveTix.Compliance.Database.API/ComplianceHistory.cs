using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// One entry of the history of an object: its creation, a change of one of its properties, or its deletion.
    /// </summary>
    public class ComplianceHistory : DatabaseObject
    {
        [Key(true)]
        public int ComplianceHistoryID { get; set; }

        /// <summary>
        /// The kind of object, such as "Vendor".
        /// </summary>
        public string ObjectType { get; set; }

        public int ObjectID { get; set; }

        /// <summary>
        /// "Created", "Updated" or "Deleted".
        /// </summary>
        public string Action { get; set; }

        public string PropertyName { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public DateTime HistoryDate { get; set; }

        public string OperatorLogin { get; set; }

        /// <summary>
        /// The computer whose inventory made the change, where an inventory made it.
        /// </summary>
        public int? ComplianceComputerID { get; set; }

        /// <summary>
        /// Whether the change that an inventory made to an asset waits for an operator to accept it.
        /// </summary>
        public bool NeedsApproval { get; set; }

        /// <summary>
        /// What happened to a computer's application or licence (<see cref="ComplianceHistoryType"/>), on a row of its history that names one.
        /// </summary>
        public int ComplianceHistoryTypeID { get; set; }

        /// <summary>
        /// The application installed on or removed from the computer.
        /// </summary>
        public int? SoftwareTitleID { get; set; }

        /// <summary>
        /// The licence linked to or unlinked from the computer.
        /// </summary>
        public int? SoftwareLicenseID { get; set; }
    }
}
