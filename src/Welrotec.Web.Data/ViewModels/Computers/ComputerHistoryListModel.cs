namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A row of a computer's history: the installations of its applications and the changes of its licence consumption.
    /// </summary>
    public class ComputerHistoryListModel : ComplianceHistoryI18N
    {
        public int ComplianceComputerID { get; set; }

        public int ComplianceHistoryTypeID { get; set; }

        public int? SoftwareTitleID { get; set; }

        public int? SoftwareLicenseID { get; set; }
    }
}
