using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A link of an application to an installer evidence, to be made or removed on save.
    /// </summary>
    public class InstallerEvidenceSoftwareTitleLinkInfo : DatabaseObject
    {
        public InstallerEvidenceSoftwareTitleLinkInfo()
        {
        }

        public InstallerEvidenceSoftwareTitleLinkInfo(int softwareTitleID, int installerEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            InstallerEvidenceID = installerEvidenceID;
        }

        public int SoftwareTitleID { get; set; }

        public int InstallerEvidenceID { get; set; }

        public bool Remove { get; set; }
    }
}
