/*
 * Pairs a predefined compliance search, by ID and name, with its amber threshold.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ThresholdListModel
    {
        public int CompliancePredefinedSearchID { get; set; }

        public string SearchName { get; set; }

        public int AmberThreshold { get; set; }
    }
}
