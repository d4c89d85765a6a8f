using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A payment schedule of a contract that covers an asset.
    /// </summary>
    public class AssetContractPaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int AssetContractPaymentScheduleID { get; set; }

        public int AssetContractID { get; set; }

        public int PaymentScheduleID { get; set; }
    }
}
