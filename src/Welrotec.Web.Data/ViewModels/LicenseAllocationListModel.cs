namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An unlicensed installation of an application that a licence covers, with the licence that it may be allocated to.
    /// </summary>
    public class LicenseAllocationListModel
    {
        /// <summary>
        /// The key of the row: the installation's ID.
        /// </summary>
        public int ID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public int SoftwareTitleID { get; set; }

        public string ApplicationName { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
