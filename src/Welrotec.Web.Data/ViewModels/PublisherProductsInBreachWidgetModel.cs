/*
 * Wraps a dashboard widget's publisher breach rows in one list, which stays null until set.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class PublisherProductsInBreachWidgetModel
    {
        public List<PublisherProductInBreach> Breaches { get; set; }
    }
}
