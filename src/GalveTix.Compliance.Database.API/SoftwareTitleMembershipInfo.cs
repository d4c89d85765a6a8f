using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A suite of which an application is a member, to be linked, changed or unlinked on save.
    /// </summary>
    public class SoftwareTitleMembershipInfo : DatabaseObject
    {
        public SoftwareTitleMembershipInfo()
        {
        }

        public SoftwareTitleMembershipInfo(int softwareTitleID)
        {
            SoftwareTitleID = softwareTitleID;
        }

        public int SoftwareTitleID { get; set; }

        public bool IsMandatory { get; set; }
    }
}
