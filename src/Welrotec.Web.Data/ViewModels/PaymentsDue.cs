using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class PaymentsDue
    {
        /// <summary>
        /// The payment.
        /// </summary>
        public int PaymentScheduleDetailID { get; set; }

        /// <summary>
        /// When it falls due.
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Its budgeted amount.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
