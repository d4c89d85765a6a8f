/*
 * Wraps the list of PlannedPayments entries that the planned payments widget shows.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class PlannedPaymentsWidgetModel
    {
        public List<PlannedPayments> PlannedPayments { get; set; }
    }
}
