using System;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An installment of a payment schedule, as the list of all installments shows it.
    /// </summary>
    public class InstallmentListModel
    {
        public int PaymentScheduleDetailID { get; set; }

        public int PaymentScheduleID { get; set; }

        public string PaymentScheduleName { get; set; }

        public string ContractName { get; set; }

        public string Installment { get; set; }

        public DateTime? DueDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        public int InstallmentStatus { get; set; }

        public decimal? ActualAmount { get; set; }
    }
}
