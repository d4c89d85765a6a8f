/*
 * Collects the fields of a new payment schedule. These are the contract it belongs to, the
 * schedule's type and name, and whether it is linked. Metric, payment timing, frequency, start
 * date and quantity are optional. It also takes the installment count, an obligation flag, notes
 * and five CurrencyModel amounts.
 */
using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A new payment schedule of a contract, as the create page takes it: the schedule and how its installments are laid out.
    /// </summary>
    public class CreatePaymentScheduleModel
    {
        public CreatePaymentScheduleModel()
        {
            // Creates all five CurrencyModel amounts, so a new model has none of them null before
            // a form fills in their parts.
            FixedAmount = new CurrencyModel();
            BudgetedAmount = new CurrencyModel();
            EstimatedAmount = new CurrencyModel();
            UnitPrice = new CurrencyModel();
            SoftwareAssuranceUnitPrice = new CurrencyModel();
        }

        public int ContractId { get; set; }

        public string ContractName { get; set; }

        public int ContractTypeId { get; set; }

        public int PaymentScheduleTypeId { get; set; }

        public string PaymentScheduleName { get; set; }

        public bool IsLinked { get; set; }

        public int? Metric { get; set; }

        public int? TimingOfPayment { get; set; }

        public int? Frequency { get; set; }

        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Not nullable, unlike the scheduling fields above, so an unset count is 0.
        /// </summary>
        public int NoOfInstallments { get; set; }

        public bool IsObligatedToPay { get; set; }

        public int? Quantity { get; set; }

        public string Notes { get; set; }

        public CurrencyModel FixedAmount { get; set; }

        public CurrencyModel BudgetedAmount { get; set; }

        public CurrencyModel EstimatedAmount { get; set; }

        public CurrencyModel UnitPrice { get; set; }

        public CurrencyModel SoftwareAssuranceUnitPrice { get; set; }
    }
}
