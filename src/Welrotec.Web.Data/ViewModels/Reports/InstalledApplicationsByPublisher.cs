namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// An installed application of a publisher.
    /// </summary>
    public class InstalledApplicationsByPublisher
    {
        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// Key of the publisher whose name Publisher carries.
        /// </summary>
        public int SoftwareTitlePublisherID { get; set; }

        public string Publisher { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// How many installations of the application were found.
        /// </summary>
        public int Installed { get; set; }
    }
}
