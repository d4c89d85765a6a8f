namespace GalveTix.Compliance.Database.API
{
    public class SoftwareLicenseType
    {
        public int SoftwareLicenseTypeID { get; set; }

        public string TypeDefaultValue { get; set; }

        public string TypeResourceName { get; set; }

        public bool DoesLicenseAllowUserAllocations { get; set; }

        public bool DoesLicenseAllowVirtualApplications { get; set; }

        public bool DoesLicenseAllowComputerAllocations { get; set; }
    }
}
