using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer on which an application is installed.
    /// </summary>
    public class ApplicationComputerListModel
    {
        public string ApplicationComputerListModelKey { get; set; }

        public int SoftwareTitleID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public DateTime? InstallDate { get; set; }
    }
}
