using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A member application of a suite that is evidence of the suite, to be linked, changed or unlinked on save.
    /// </summary>
    public class SoftwareSuiteAppEvidenceInfo : DatabaseObject
    {
        public SoftwareSuiteAppEvidenceInfo()
        {
        }

        public SoftwareSuiteAppEvidenceInfo(int softwareTitleID)
        {
            SoftwareTitleID = softwareTitleID;
        }

        public int SoftwareTitleID { get; set; }

        public bool IsMandatory { get; set; }
    }
}
