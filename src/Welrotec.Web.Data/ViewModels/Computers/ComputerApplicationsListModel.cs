/*
 * Row of a computer's installed applications, pairing a computer key with a software title and its
 * name, publisher and install date.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// An application installed on a computer.
    /// </summary>
    public class ComputerApplicationsListModel
    {
        public string ComputerApplicationsListModelKey { get; set; }

        public int ComplianceComputerID { get; set; }

        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// Nullable, so a row can lack an install date.
        /// </summary>
        public DateTime? InstallDate { get; set; }
    }
}
