/*
 * Holds the name-and-count rows that a dashboard widget shows.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseCoverageWidgetModel
    {
        public List<LicenseCoverage> Coverage { get; set; }
    }
}
