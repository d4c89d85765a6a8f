namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application with its details.
    /// </summary>
    public class SoftwareTitleInfo
    {
        public string EditionName { get; set; }

        public string ProductName { get; set; }

        public string Publisher { get; set; }

        public string SoftwareTitleVersion { get; set; }
    }
}
