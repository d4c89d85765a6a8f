using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an asset to a contract, or to one of the contract's payment schedules.
    /// </summary>
    public class AssetContractPaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int AssetContractPaymentScheduleID { get; set; }

        public int AssetID { get; set; }

        public int ContractID { get; set; }

        public int? PaymentScheduleID { get; set; }
    }
}
