/*
 * An operator as a report search lists it: its ID as the key, its login and its name.
 */
namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class OperatorSearchModel
    {
        /// <summary>
        /// The operator's ID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public int ComplianceOperatorID { get; set; }

        public string OperatorLogin { get; set; }

        public string OperatorName { get; set; }
    }
}
