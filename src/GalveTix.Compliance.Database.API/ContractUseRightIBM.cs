using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The IBM PVU limit that a contract grants to the licences that inherit its use rights.
    /// </summary>
    public class ContractUseRightIBM : DatabaseObject
    {
        [Key(true)]
        public int ContractUseRightIBMID { get; set; }

        public int ContractID { get; set; }

        public bool PVULimitApplies { get; set; }

        public int PVULimit { get; set; }
    }
}
