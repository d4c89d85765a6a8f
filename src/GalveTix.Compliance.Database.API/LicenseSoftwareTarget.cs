namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application, product or licence that a search for software targets finds.
    /// </summary>
    public class LicenseSoftwareTarget
    {
        /// <summary>
        /// What the target is: "Application", "Product" or "License".
        /// </summary>
        public string TargetType { get; set; }

        public int TargetID { get; set; }

        public string Name { get; set; }
    }
}
