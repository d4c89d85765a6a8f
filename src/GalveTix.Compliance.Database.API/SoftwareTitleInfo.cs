/*
 * Carries an application with the names of its edition, product, publisher, version and category,
 * as a plain object that does not derive from DatabaseObject.
 */
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application with its details.
    /// </summary>
    public class SoftwareTitleInfo
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string EditionName { get; set; }

        public string ProductName { get; set; }

        public string Publisher { get; set; }

        public string SoftwareTitleVersion { get; set; }
    

        public bool UpdatedByARL { get; set; }

        public bool Extended { get; set; }

        public bool IsLocked { get; set; }

        public string Category { get; set; }

        public string WelrotecID { get; set; }

        /// <summary>
        /// An integer that reads 0 until it is set.
        /// </summary>
        public int Installed { get; set; }
}
}
