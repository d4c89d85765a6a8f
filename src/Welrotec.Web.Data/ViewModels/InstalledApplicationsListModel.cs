using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An installed application, as the installed applications list shows it.
    /// </summary>
    public class InstalledApplicationsListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public int Status { get; set; }

        public bool HasInstalls { get; set; }

        public int Installed { get; set; }

        public DateTime? EndOfLifeDate { get; set; }
    }
}
