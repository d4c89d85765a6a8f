namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// An application that a licence licenses, as the application-by-licence drop-down offers it.
    /// </summary>
    public class ProductByLicense
    {
        /// <summary>
        /// One row per pair of licence and application.
        /// </summary>
        public int SoftwareLicenseID { get; set; }

        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }
    }
}
