using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A link of an application to a WMI evidence, to be made or removed on save.
    /// </summary>
    public class WMIEvidenceSoftwareTitleLinkInfo : DatabaseObject
    {
        public WMIEvidenceSoftwareTitleLinkInfo()
        {
        }

        public WMIEvidenceSoftwareTitleLinkInfo(int softwareTitleID, int wMIEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            WMIEvidenceID = wMIEvidenceID;
        }

        public int SoftwareTitleID { get; set; }

        public int WMIEvidenceID { get; set; }

        public bool Remove { get; set; }
    }
}
