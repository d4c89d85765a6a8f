using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class PlannedPayments
    {
        /// <summary>
        /// The month the payments fall due in.
        /// </summary>
        public DateTime Month { get; set; }

        /// <summary>
        /// The budgeted amount of the payments not yet made.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
