using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An installation of an application on a computer, as inventory found it.
    /// </summary>
    public class InstalledSoftware : DatabaseObject
    {
        [Key(true)]
        public int InstalledSoftwareID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// When the application was installed, where inventory reports it.
        /// </summary>
        public DateTime? InstallDate { get; set; }
    }
}
