/*
 * One user row's edits to a licence's client access licence consumption, held as an item of
 * LicenseEditModel_CALConsumptionUser's Consumption_Users change list.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseCALUserConsumptionEditModel
    {
        /// <summary>
        /// Nullable, unlike the same fields of LicenseCALUserConsumptionListModel.
        /// </summary>
        public bool? Assigned { get; set; }

        public int ComplianceUserID { get; set; }

        public int? NumberAllocated { get; set; }

        public int? SoftwareLicenseAllocationStatus { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public string UniqueID { get; set; }
    }
}
