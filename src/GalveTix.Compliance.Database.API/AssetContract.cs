using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset covered by a contract.
    /// </summary>
    public class AssetContract : DatabaseObject
    {
        [Key(true)]
        public int AssetContractID { get; set; }

        public int AssetID { get; set; }

        public int ContractID { get; set; }
    }
}
