using System;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An asset covered by a payment schedule, as its grid lists it.
    /// </summary>
    public class PaymentScheduleAssetListModel
    {
        public int PaymentScheduleID { get; set; }

        public int AssetContractPaymentScheduleId { get; set; }

        public int AssetContractId { get; set; }

        public int AssetID { get; set; }

        public string Description { get; set; }

        public DateTime? CoverageStartDate { get; set; }

        public DateTime? CoverageEndDate { get; set; }
    }
}
