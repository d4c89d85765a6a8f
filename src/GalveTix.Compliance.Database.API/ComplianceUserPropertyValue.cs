/*
 * Stores one user's value for one custom user property, linking ComplianceUserID to
 * ComplianceUserTypePropertyID.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a user's custom property.
    /// </summary>
    public class ComplianceUserPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int ComplianceUserPropertyValueID { get; set; }

        public int ComplianceUserID { get; set; }

        public int ComplianceUserTypePropertyID { get; set; }

        /// <summary>
        /// Kept as a string whatever kind of property it is.
        /// </summary>
        public string PropertyValue { get; set; }
    }
}
