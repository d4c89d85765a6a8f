using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset's link to a contract (AssetContract) covered by a payment schedule, with the dates it is covered.
    /// </summary>
    public class AssetContractPaymentSchedule : DatabaseObject
    {
        [Key(true)]
        public int AssetContractPaymentScheduleID { get; set; }

        public int AssetContractID { get; set; }

        public int PaymentScheduleID { get; set; }

        public DateTime ActiveStartDate { get; set; }

        public DateTime? ActiveEndDateNullable { get; set; }
    }
}
