/*
 * Holds one installment as a flat grid row. Each amount is split into a value and a currency rate
 * ID, matching the flat persisted pairs of PaymentScheduleInstallmentEditModel.
 * PaymentScheduleEditModel.Installments carries rows of this type as the installments added,
 * edited and removed on the page.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An installment of a payment schedule as its grid lists it.
    /// </summary>
    public class PaymentScheduleInstallmentModel
    {
        public int InstallmentId { get; set; }

        public int PaymentScheduleID { get; set; }

        public string Installment { get; set; }

        public string InstallmentResourceName { get; set; }

        public string InstallmentResourceParameters { get; set; }

        /// <summary>
        /// Period start and end, filled by the grid rather than built by
        /// PaymentScheduleInstallmentEditModel's factories.
        /// </summary>
        public DateTime? PeriodStartDate { get; set; }

        public DateTime? PeriodEndDate { get; set; }

        public DateTime? DueDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        public int InstallmentStatus { get; set; }

        public bool Obligated { get; set; }

        public string InstallmentNotes { get; set; }

        /// <summary>
        /// Nullable here, while PaymentScheduleInstallmentEditModel stores a missing quantity as 0.
        /// </summary>
        public int? Quantity { get; set; }

        public decimal? ActualAmountValue { get; set; }

        public int? ActualAmountRateID { get; set; }

        public decimal? BudgetedAmountValue { get; set; }

        public int? BudgetedAmountRateID { get; set; }

        public decimal? EstimatedAmountValue { get; set; }

        public int? EstimatedAmountRateID { get; set; }

        public decimal? UnitPriceValue { get; set; }

        public int? UnitPriceRateID { get; set; }

        public decimal? SoftwareAssuranceUnitPriceValue { get; set; }

        public int? SoftwareAssuranceUnitPriceRateID { get; set; }
    }
}
