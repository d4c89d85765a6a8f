using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IBM PVU use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRightIBM : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseUseRightIBMID { get; set; }

        public int PVULimit { get; set; }

        public bool PVULimitApplies { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
