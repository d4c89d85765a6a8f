using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A contract that a licence is linked to.
    /// </summary>
    public class SoftwareLicenseContract : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseContractID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int ContractID { get; set; }
    }
}
