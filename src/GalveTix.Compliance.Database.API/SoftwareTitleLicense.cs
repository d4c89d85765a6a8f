using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link between an application and a licence that covers it.
    /// </summary>
    public class SoftwareTitleLicense : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleLicenseID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int? LicenseKeyValueNullable { get; set; }

        /// <summary>
        /// Whether the licence covers the application through its upgrade or downgrade rights, rather than
        /// by name.
        /// </summary>
        public bool AddedByUpDownGradeRights { get; set; }
    

        public int? LicenseKeyValue
        {
            get { return LicenseKeyValueNullable; }
            set { LicenseKeyValueNullable = value; }
        }

        public int? CompliancePriority { get; set; }

        public int SoftwareTitleLicenseReasonID { get; set; }
}
}
