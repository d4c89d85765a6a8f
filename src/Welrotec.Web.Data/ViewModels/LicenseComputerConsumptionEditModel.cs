/*
 * One computer row's edits to a licence's consumption, held as an item of
 * LicenseEditModel_ComputerConsumption's Consumption_Computers change list.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseComputerConsumptionEditModel
    {
        public bool? Assigned { get; set; }

        public int? NumberAllocated { get; set; }

        public int? SoftwareLicenseAllocationStatus { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public int SoftwareLicenseKeyID { get; set; }

        /// <summary>
        /// Bears the same name as the row key of LicenseComputerConsumptionListModel.
        /// </summary>
        public string TreeKey { get; set; }
    }
}
