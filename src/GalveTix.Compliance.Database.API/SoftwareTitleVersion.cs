using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A version of an application product, ordered among the product's versions by its weight.
    /// </summary>
    public class SoftwareTitleVersion : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleVersionID { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public string VersionName { get; set; }

        public double VersionWeight { get; set; }

        public bool IsLocal { get; set; }
    }
}
