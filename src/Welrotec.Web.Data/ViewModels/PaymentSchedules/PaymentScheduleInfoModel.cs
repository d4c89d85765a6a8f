/*
 * Holds one payment schedule with its contract's name, type and status as a flat read model. Its
 * property names follow the table columns that PaymentScheduleEditModel renames, and the buyout
 * cost is split into an amount and a rate ID instead of a CurrencyModel.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A payment schedule with its contract, as the payment schedule info view gives it.
    /// </summary>
    public class PaymentScheduleInfoModel
    {
        public int PaymentScheduleId { get; set; }

        public int PaymentScheduleTypeID { get; set; }

        public string PaymentScheduleName { get; set; }

        public int ContractId { get; set; }

        public string ContractName { get; set; }

        public int ContractTypeID { get; set; }

        public int ContractStatusID { get; set; }

        public bool IncludeNewAssetsAndLicenses { get; set; }

        public string Comment { get; set; }

        public string CreationUser { get; set; }

        public DateTime CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }

        public string LeaseNumber { get; set; }

        public DateTime? LeaseTerminationDate { get; set; }

        public string LeaseTerminationReason { get; set; }

        /// <summary>
        /// Same column that PaymentScheduleEditModel exposes as Metric.
        /// </summary>
        public int PaymentScheduleCategoryID { get; set; }

        /// <summary>
        /// Same column that PaymentScheduleEditModel exposes as TimingOfPayment.
        /// </summary>
        public int PaymentScheduleTermID { get; set; }

        public int PeriodTypeID { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Same column as PaymentScheduleEditModel.BuyoutCostValue; its currency rate sits in
        /// BuyoutCostRateID below.
        /// </summary>
        public decimal? BuyoutCost { get; set; }

        public int? BuyoutCostRateID { get; set; }
    }
}
