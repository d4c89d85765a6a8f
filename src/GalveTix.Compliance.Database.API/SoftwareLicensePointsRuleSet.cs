using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of points rules by which a licence counts its consumption.
    /// </summary>
    public class SoftwareLicensePointsRuleSet : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicensePointsRuleSetID { get; set; }

        public string Description { get; set; }

        public int SoftwareLicenseTypeID { get; set; }

        /// <summary>
        /// Whether the set is managed by the Application Recognition Library rather than made here.
        /// </summary>
        public bool IsShared { get; set; }
    }
}
