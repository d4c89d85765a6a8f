using System;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An asset covered by a payment schedule, with the dates it is covered, as the schedule's edit page takes it.
    /// </summary>
    public class PaymentScheduleAssetEditModel
    {
        public int AssetContractPaymentScheduleId { get; set; }

        public int AssetContractId { get; set; }

        public int AssetId { get; set; }

        public string AssetName { get; set; }

        public DateTime? CoverageStartDate { get; set; }

        public DateTime? CoverageEndDate { get; set; }

        public bool IsDatesModified { get; set; }
    }
}
