using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset's link to a contract.
    /// </summary>
    public class AssetContract : DatabaseObject
    {
        [Key(true)]
        public int AssetContractID { get; set; }

        public int AssetID { get; set; }

        public int ContractID { get; set; }
    }
}
