/*
 * Maps one installment of a payment schedule: its status, the period it covers, its quantity, its
 * dates and its amounts. Each money value is nullable and has its own nullable rate ID beside it.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An installment of a payment schedule.
    /// </summary>
    public class PaymentScheduleDetail : DatabaseObject
    {
        [Key(true)]
        public int PaymentScheduleDetailID { get; set; }

        /// <summary>
        /// Links the installment to its PaymentSchedule through that schedule's generated ID.
        /// </summary>
        public int PaymentScheduleID { get; set; }

        /// <summary>
        /// The installment's status: 1 paid, 2 due, 3 cancelled.
        /// </summary>
        public int PaymentScheduleDetailPaymentStatusID { get; set; }

        /// <summary>
        /// The name of the period that the installment covers.
        /// </summary>
        public string PeriodCovered { get; set; }

        /// <summary>
        /// The resource name and its parameters, kept beside the PeriodCovered text.
        /// </summary>
        public string PeriodCoveredResourceName { get; set; }

        public string PeriodCoveredResourceParameters { get; set; }

        public DateTime? PeriodStartDate { get; set; }

        /// <summary>
        /// Start and end are separate nullable dates, so an installment may have either of them,
        /// both or neither.
        /// </summary>
        public DateTime? PeriodEndDate { get; set; }

        public bool Obligated { get; set; }

        public string Notes { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// The Nullable suffix marks columns that may hold no value; unlike PurchaseOrderDetail, no
        /// non-null wrappers stand beside them.
        /// </summary>
        public DateTime? PaymentDateNullable { get; set; }

        public DateTime? DueDateNullable { get; set; }

        /// <summary>
        /// Actual, budgeted and estimated amounts are kept side by side, each with its own rate ID.
        /// </summary>
        public decimal? ActualAmountNullable { get; set; }

        public int? ActualAmountRateIDNullable { get; set; }

        public decimal? BudgetedAmountNullable { get; set; }

        public int? BudgetedAmountRateIDNullable { get; set; }

        public decimal? EstimatedAmountNullable { get; set; }

        public int? EstimatedAmountRateIDNullable { get; set; }

        /// <summary>
        /// Prices per unit; Quantity above holds the count, and nothing here multiplies the two.
        /// </summary>
        public decimal? UnitPriceNullable { get; set; }

        public int? UnitPriceRateIDNullable { get; set; }

        public decimal? SoftwareAssuranceUnitPriceNullable { get; set; }

        public int? SoftwareAssuranceUnitPriceRateIDNullable { get; set; }
    }
}
