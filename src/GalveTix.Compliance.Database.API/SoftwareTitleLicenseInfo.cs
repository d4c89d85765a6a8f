/*
 * Carries one application that a licence covers, with the licence's name and type and a Remove
 * flag for callers.
 */
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application that a licence covers, with the application's details.
    /// </summary>
    public class SoftwareTitleLicenseInfo : GalveTix.Database.API.DatabaseObject
    {
        public int? LicenseKeyValueNullable { get; set; }

        public bool Remove { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareTitleID { get; set; }
    

        public int? CompliancePriority { get; set; }

        public bool IsCompliancePriorityNull
        {
            get { return !CompliancePriority.HasValue; }
            // Setting true clears the priority. Setting false does nothing, so it cannot give the
            // row a priority.
            set { if (value) { CompliancePriority = null; } }
        }

        /// <summary>
        /// Another name for LicenseKeyValueNullable; both read and write the same value.
        /// </summary>
        public int? LicenseKeyValue
        {
            get { return LicenseKeyValueNullable; }
            set { LicenseKeyValueNullable = value; }
        }

        public int SoftwareTitleLicenseReasonID { get; set; }

        public string LicenseName { get; set; }

        public string LicenseType { get; set; }
}
}
