namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class PaymentOptimization
    {
        /// <summary>
        /// The payment.
        /// </summary>
        public int PaymentScheduleDetailID { get; set; }

        /// <summary>
        /// Its budgeted amount.
        /// </summary>
        public decimal BudgetedAmount { get; set; }

        /// <summary>
        /// The amount paid.
        /// </summary>
        public decimal ActualAmount { get; set; }

        /// <summary>
        /// How much the amount paid exceeds the budget.
        /// </summary>
        public decimal Overspend { get; set; }
    }
}
