using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset's link to a contract (its AssetContract) covered by one of the contract's payment schedules, with
    /// the dates it is covered.
    /// </summary>
    public class AssetContractPaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int AssetContractPaymentScheduleID { get; set; }

        public int AssetContractID { get; set; }

        public int? PaymentScheduleID { get; set; }

        public DateTime ActiveStartDate { get; set; }

        public DateTime? ActiveEndDateNullable { get; set; }
    }
}
