/*
 * Maps one installment between its edit page and the PaymentScheduleDetail table through
 * DevExpress XPO attributes, renaming some properties to their columns with Persistent. Each of
 * the five CurrencyModel amounts is read and written as two nullable columns, its value and its
 * rate ID. This goes through two wrapper properties that rebuild the whole amount on each set.
 * StoredQuantity does the same for the nullable Quantity, so Quantity itself is reached only
 * through the wrapper's column.
 */
using System;
using DevExpress.Xpo;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An installment on its edit page; it is stored as a row of the table PaymentScheduleDetail.
    /// </summary>
    [Persistent("PaymentScheduleDetail")]
    public class InstallmentEditModel : EditModelBase
    {
        /// <summary>
        /// Starts all five amounts as CurrencyModel objects; the wrappers below still cope with a
        /// null amount if one is later assigned.
        /// </summary>
        public InstallmentEditModel()
        {
            ActualAmount = new CurrencyModel();
            BudgetedAmount = new CurrencyModel();
            EstimatedAmount = new CurrencyModel();
            UnitPrice = new CurrencyModel();
            SoftwareAssuranceUnitPrice = new CurrencyModel();
        }

        /// <summary>
        /// Two key attributes from two libraries: DataAnnotations Key for code reading data
        /// annotations, and XPO Key(true), which makes this the table key with values generated on
        /// insert.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [DevExpress.Xpo.Key(true)]
        public int PaymentScheduleDetailID { get; set; }

        public int PaymentScheduleID { get; set; }

        public int PaymentScheduleDetailPaymentStatusID { get; set; }

        [Persistent("PeriodCovered")]
        public string Installment { get; set; }

        public DateTime? PeriodStartDate { get; set; }

        public DateTime? PeriodEndDate { get; set; }

        public bool Obligated { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Like the amount columns, the two dates map to columns with a Nullable suffix, so the
        /// page property and its column have different names.
        /// </summary>
        [Persistent("PaymentDateNullable")]
        public DateTime? PaymentDate { get; set; }

        [Persistent("DueDateNullable")]
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Nullable on the page; it reaches its column only through StoredQuantity.
        /// </summary>
        public int? Quantity { get; set; }

        public string PaymentScheduleName { get; set; }

        public string ContractName { get; set; }

        public int ContractStatusID { get; set; }

        public int PaymentScheduleTypeId { get; set; }

        public int Metric { get; set; }

        public CurrencyModel ActualAmount { get; set; }

        public CurrencyModel BudgetedAmount { get; set; }

        public CurrencyModel EstimatedAmount { get; set; }

        public CurrencyModel UnitPrice { get; set; }

        public CurrencyModel SoftwareAssuranceUnitPrice { get; set; }

        /// <summary>
        /// The stored quantity: none is stored as 0.
        /// </summary>
        [Persistent("Quantity")]
        public int StoredQuantity
        {
            // A null Quantity is written as 0, so it does not round-trip. For example, Quantity
            // null stores 0, and the row reloads with Quantity 0, not null.
            get { return Quantity ?? 0; }
            // Loading assigns the column straight to Quantity, so any stored number, 0 included,
            // becomes a non-null Quantity.
            set { Quantity = value; }
        }

        [Persistent("ActualAmountNullable")]
        public decimal? ActualAmountValue
        {
            // Null when the amount itself is null, so a missing amount stores nulls in both its
            // columns.
            get { return ActualAmount == null ? null : ActualAmount.Value; }
            // Builds a new CurrencyModel that keeps the current rate ID, so only the value
            // changes. For example, ActualAmount (100, rate 3) with ActualAmountValue set to 80
            // gives (80, 3). With ActualAmount null, the rate comes out null.
            set { ActualAmount = new CurrencyModel(value, ActualAmount == null ? null : ActualAmount.RateID); }
        }

        [Persistent("ActualAmountRateIDNullable")]
        public int? ActualAmountRateID
        {
            get { return ActualAmount == null ? null : ActualAmount.RateID; }
            // Mirrors the value setter by keeping the value and swapping the rate. The two columns
            // can therefore load in either order and still end as one amount: (80, 3) with rate 5
            // gives (80, 5).
            set { ActualAmount = new CurrencyModel(ActualAmount == null ? null : ActualAmount.Value, value); }
        }

        /// <summary>
        /// The same value-and-rate pair as ActualAmount, for BudgetedAmount.
        /// </summary>
        [Persistent("BudgetedAmountNullable")]
        public decimal? BudgetedAmountValue
        {
            get { return BudgetedAmount == null ? null : BudgetedAmount.Value; }
            set { BudgetedAmount = new CurrencyModel(value, BudgetedAmount == null ? null : BudgetedAmount.RateID); }
        }

        [Persistent("BudgetedAmountRateIDNullable")]
        public int? BudgetedAmountRateID
        {
            get { return BudgetedAmount == null ? null : BudgetedAmount.RateID; }
            set { BudgetedAmount = new CurrencyModel(BudgetedAmount == null ? null : BudgetedAmount.Value, value); }
        }

        /// <summary>
        /// The same value-and-rate pair as ActualAmount, for EstimatedAmount.
        /// </summary>
        [Persistent("EstimatedAmountNullable")]
        public decimal? EstimatedAmountValue
        {
            get { return EstimatedAmount == null ? null : EstimatedAmount.Value; }
            set { EstimatedAmount = new CurrencyModel(value, EstimatedAmount == null ? null : EstimatedAmount.RateID); }
        }

        [Persistent("EstimatedAmountRateIDNullable")]
        public int? EstimatedAmountRateID
        {
            get { return EstimatedAmount == null ? null : EstimatedAmount.RateID; }
            set { EstimatedAmount = new CurrencyModel(EstimatedAmount == null ? null : EstimatedAmount.Value, value); }
        }

        /// <summary>
        /// The same value-and-rate pair as ActualAmount, for UnitPrice.
        /// </summary>
        [Persistent("UnitPriceNullable")]
        public decimal? UnitPriceValue
        {
            get { return UnitPrice == null ? null : UnitPrice.Value; }
            set { UnitPrice = new CurrencyModel(value, UnitPrice == null ? null : UnitPrice.RateID); }
        }

        [Persistent("UnitPriceRateIDNullable")]
        public int? UnitPriceRateID
        {
            get { return UnitPrice == null ? null : UnitPrice.RateID; }
            set { UnitPrice = new CurrencyModel(UnitPrice == null ? null : UnitPrice.Value, value); }
        }

        /// <summary>
        /// The same value-and-rate pair as ActualAmount, for SoftwareAssuranceUnitPrice.
        /// </summary>
        [Persistent("SoftwareAssuranceUnitPriceNullable")]
        public decimal? SoftwareAssuranceUnitPriceValue
        {
            get { return SoftwareAssuranceUnitPrice == null ? null : SoftwareAssuranceUnitPrice.Value; }
            set { SoftwareAssuranceUnitPrice = new CurrencyModel(value, SoftwareAssuranceUnitPrice == null ? null : SoftwareAssuranceUnitPrice.RateID); }
        }

        [Persistent("SoftwareAssuranceUnitPriceRateIDNullable")]
        public int? SoftwareAssuranceUnitPriceRateID
        {
            get { return SoftwareAssuranceUnitPrice == null ? null : SoftwareAssuranceUnitPrice.RateID; }
            set { SoftwareAssuranceUnitPrice = new CurrencyModel(SoftwareAssuranceUnitPrice == null ? null : SoftwareAssuranceUnitPrice.Value, value); }
        }
    }
}
