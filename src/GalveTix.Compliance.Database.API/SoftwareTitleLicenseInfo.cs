namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application that a licence covers, with the application's details.
    /// </summary>
    public class SoftwareTitleLicenseInfo
    {
        public int? LicenseKeyValueNullable { get; set; }

        public bool Remove { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareTitleID { get; set; }
    }
}
