/*
 * Holds the PaymentOptimization items for a payment optimization widget.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class PaymentOptimizationWidgetModel
    {
        public List<PaymentOptimization> PaymentOptimization { get; set; }
    }
}
