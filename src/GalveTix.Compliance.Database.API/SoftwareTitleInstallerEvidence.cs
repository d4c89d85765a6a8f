using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to an installer evidence by which it is recognised.
    /// </summary>
    public class SoftwareTitleInstallerEvidence : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleInstallerEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int InstallerEvidenceID { get; set; }
    }
}
