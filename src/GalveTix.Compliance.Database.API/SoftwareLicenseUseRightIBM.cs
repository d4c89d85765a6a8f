using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IBM PVU use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRightIBM : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseUseRightIBMID { get; set; }

        public int PVULimit { get; set; }

        public string PVULimitApplies { get; set; }
    }
}
