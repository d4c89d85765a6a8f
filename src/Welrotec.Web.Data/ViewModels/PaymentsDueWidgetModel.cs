/*
 * Wraps the list of PaymentsDue entries that the payments due widget shows.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class PaymentsDueWidgetModel
    {
        public List<PaymentsDue> PaymentsDue { get; set; }
    }
}
