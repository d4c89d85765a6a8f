namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A package, such as an inventory agent installer, that operators can download from the web UI.
    /// </summary>
    public class AvailablePackage
    {
        [DevExpress.Xpo.Key(true)]
        public int AvailablePackageID { get; set; }

        /// <summary>
        /// The package's address relative to the web UI's root.
        /// </summary>
        public string WebUIRelativeURL { get; set; }
    }
}
