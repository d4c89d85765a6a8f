using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The membership of an object (such as an operator) in a group (such as a role).
    /// </summary>
    public class MemberEx : DatabaseObject
    {
        public MemberEx()
        {
        }

        public MemberEx(int groupID, int targetTypeID, int targetID)
        {
            GroupID = groupID;
            TargetTypeID = targetTypeID;
            TargetID = targetID;
        }

        [Key(true)]
        public int MemberExID { get; set; }

        public int GroupID { get; set; }

        /// <summary>
        /// The table of the member; 16 for compliance operators.
        /// </summary>
        public int TargetTypeID { get; set; }

        public int TargetID { get; set; }
    }
}
