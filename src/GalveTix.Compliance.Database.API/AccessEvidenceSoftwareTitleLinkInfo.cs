using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A link of an application to an access evidence, to be made or removed on save.
    /// </summary>
    public class AccessEvidenceSoftwareTitleLinkInfo : DatabaseObject
    {
        public AccessEvidenceSoftwareTitleLinkInfo()
        {
        }

        public AccessEvidenceSoftwareTitleLinkInfo(int softwareTitleID, int accessEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            AccessEvidenceID = accessEvidenceID;
        }

        public int SoftwareTitleID { get; set; }

        public int AccessEvidenceID { get; set; }

        public bool Remove { get; set; }
    }
}
