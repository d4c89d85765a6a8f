using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An installer evidence: an entry of the installed-programs list that inventory reports, by which applications are recognised.
    /// </summary>
    public class InstallerEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstallerEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }
    }
}
