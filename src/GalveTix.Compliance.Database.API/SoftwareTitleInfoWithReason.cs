using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A software title, with the reason it is an upgrade or downgrade of another.
    /// </summary>
    public class SoftwareTitleInfoWithReason : DatabaseObject
    {
        public int SoftwareTitleID { get; set; }

        public string SoftwareTitleName { get; set; }

        public string Reason { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as SoftwareTitleInfoWithReason;
            return other != null && other.SoftwareTitleID == SoftwareTitleID;
        }

        public override int GetHashCode()
        {
            return SoftwareTitleID;
        }
    }
}
