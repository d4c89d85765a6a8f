using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A link of an application to a file evidence, to be made, changed or removed on save.
    /// </summary>
    public class FileEvidenceSoftwareTitleLinkInfo : DatabaseObject
    {
        public FileEvidenceSoftwareTitleLinkInfo()
        {
        }

        public FileEvidenceSoftwareTitleLinkInfo(int softwareTitleID, int fileEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            FileEvidenceID = fileEvidenceID;
        }

        public int SoftwareTitleID { get; set; }

        public int FileEvidenceID { get; set; }

        public bool Remove { get; set; }

        public int EvidenceExistenceRuleID { get; set; }
    }
}
