/*
 * Holds one installment on the edit page. Each of its five amounts is a CurrencyModel that XPO
 * reaches only through a flat pair of properties: a Value that maps to an Amount...Nullable column
 * and a RateID that maps to an Amount...RateIDNullable column. Both setters of a pair rebuild the
 * CurrencyModel from the new part and the current other part, so the pair can be loaded in either
 * order. The two static factories build new due installments: CreateWithPeriod works out one
 * period from a start day and a period type, and CreateNextByPeriod steps past an earlier start
 * and then calls it.
 */
using System;
using System.Globalization;
using DevExpress.Xpo;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An installment on a payment schedule's edit page; a new one is stored as a row of the table PaymentScheduleDetail.
    /// </summary>
    [Persistent("PaymentScheduleDetail")]
    public class PaymentScheduleInstallmentEditModel
    {
        /// <summary>
        /// Gives every amount a CurrencyModel from the start, so the flat getters return that
        /// object's parts rather than taking their null branch.
        /// </summary>
        public PaymentScheduleInstallmentEditModel()
        {
            ActualAmount = new CurrencyModel();
            BudgetedAmount = new CurrencyModel();
            EstimatedAmount = new CurrencyModel();
            UnitPrice = new CurrencyModel();
            SoftwareAssuranceUnitPrice = new CurrencyModel();
        }

        /// <summary>
        /// XPO generates the key when a new row is saved.
        /// </summary>
        [DevExpress.Xpo.Key(true)]
        public int PaymentScheduleDetailID { get; set; }

        public int PaymentScheduleID { get; set; }

        public int PaymentScheduleDetailPaymentStatusID { get; set; }

        [Persistent("PeriodCovered")]
        public string Installment { get; set; }

        [Persistent("PeriodCoveredResourceName")]
        public string InstallmentResourceName { get; set; }

        [Persistent("PeriodCoveredResourceParameters")]
        public string InstallmentResourceParameters { get; set; }

        [Persistent("PeriodStartDate")]
        public DateTime? InstallmentPeriodStartDate { get; set; }

        [Persistent("PeriodEndDate")]
        public DateTime? InstallmentPeriodEndDate { get; set; }

        public bool Obligated { get; set; }

        [Persistent("Notes")]
        public string InstallmentNotes { get; set; }

        [Persistent("PaymentDateNullable")]
        public DateTime? PaymentDate { get; set; }

        [Persistent("DueDateNullable")]
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Edited as nullable. The stored column is reached through StoredQuantity below.
        /// </summary>
        public int? Quantity { get; set; }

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
            // Reading 0 back sets Quantity to 0, not null, so after a save and load a missing
            // quantity and a zero look the same.
            get { return Quantity ?? 0; }
            set { Quantity = value; }
        }

        [Persistent("ActualAmountNullable")]
        public decimal? ActualAmountValue
        {
            get { return ActualAmount == null ? null : ActualAmount.Value; }
            // Keeps the current RateID. If ActualAmount is null, the new CurrencyModel gets a null
            // rate.
            set { ActualAmount = new CurrencyModel(value, ActualAmount == null ? null : ActualAmount.RateID); }
        }

        [Persistent("ActualAmountRateIDNullable")]
        public int? ActualAmountRateID
        {
            get { return ActualAmount == null ? null : ActualAmount.RateID; }
            // Keeps the current Value. Setting RateID before or after Value gives the same result.
            set { ActualAmount = new CurrencyModel(ActualAmount == null ? null : ActualAmount.Value, value); }
        }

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

        /// <summary>
        /// A due installment for the first period of the period type that starts on the day.
        /// </summary>
        public static PaymentScheduleInstallmentEditModel CreateWithPeriod(DateTime? startDate, int periodTypeID)
        {
            // Uses today when no day is given. The time of day is dropped, so each period runs
            // from midnight to midnight.
            DateTime start = (startDate ?? DateTime.Today).Date;
            // Example: EveryMonth from the 15th gives the 15th to the 14th of the next month, and
            // Every3Months from the 1st ends on the last day of the third month. AddMonths clamps
            // to the month's last day, so EveryMonth from the 31st, with a 30-day month next, ends
            // on the 29th.
            int months = PeriodMonths(periodTypeID);
            // With 0 months (None, OneTimeCharge or an unknown ID) the period is the single start
            // day.
            DateTime end = months == 0 ? start : start.AddMonths(months).AddDays(-1);
            return new PaymentScheduleInstallmentEditModel
            {
                InstallmentPeriodStartDate = start,
                InstallmentPeriodEndDate = end,
                PaymentScheduleDetailPaymentStatusID = c_DueStatusID,
                Installment = String.Format(CultureInfo.CurrentCulture, "{0:d} - {1:d}", start, end),
                InstallmentResourceName = c_PeriodResourceName,
                InstallmentResourceParameters = String.Format(CultureInfo.CurrentCulture, "{0:d};{1:d}", start, end)
            };
        }

        /// <summary>
        /// A due installment for the period of the period type that follows the period starting on the day.
        /// </summary>
        public static PaymentScheduleInstallmentEditModel CreateNextByPeriod(DateTime? previousStartDate, int periodTypeID)
        {
            // Builds on the previous period's start, not its end, and falls back to today when no
            // start is given.
            DateTime previous = (previousStartDate ?? DateTime.Today).Date;
            int months = PeriodMonths(periodTypeID);
            // A single-charge type moves one day later. Other types add whole months, so the chain
            // of starts runs from the 31st to the 30th after a 30-day month and then stays on the
            // 30th.
            return CreateWithPeriod(months == 0 ? previous.AddDays(1) : previous.AddMonths(months), periodTypeID);
        }

        /// <summary>
        /// The months of a period of the period type; 0 where the installment is a single charge.
        /// </summary>
        private static int PeriodMonths(int periodTypeID)
        {
            // Any int can be cast here. IDs outside the named cases fall to the default branch.
            switch ((PaymentScheduleFrequency)periodTypeID)
            {
                case PaymentScheduleFrequency.EveryMonth:
                    return 1;
                case PaymentScheduleFrequency.Every3Months:
                    return 3;
                case PaymentScheduleFrequency.Every6Months:
                    return 6;
                case PaymentScheduleFrequency.Every12Months:
                    return 12;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Payment status ID that both factories give to a new installment.
        /// </summary>
        private const int c_DueStatusID = 2;

        /// <summary>
        /// Stored in InstallmentResourceName next to the dates in InstallmentResourceParameters.
        /// </summary>
        private const string c_PeriodResourceName = "PaymentScheduleInstallmentPeriod";
    }
}
