namespace GalveTix.Compliance.Database.API
{
    public class LicenseSoftwareTargets
    {
        public int MaximumNumberOfItems { get; set; }

        public int NumberOfApplications { get; set; }

        public int NumberOfLicenses { get; set; }

        public int NumberOfProducts { get; set; }

        public string SoftwareTargets { get; set; }

        public string TooMany { get; set; }
    }
}
