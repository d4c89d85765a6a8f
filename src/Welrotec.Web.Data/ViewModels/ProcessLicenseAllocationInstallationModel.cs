/*
 * Holds the request of a licence allocation calculation, which ProcessLicenseAllocationResult
 * keeps as AllocationModel. Keys starts as an empty list, so it is not null unless reassigned.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class ProcessLicenseAllocationInstallationModel
    {
        public int? AllocateToLicenseID { get; set; }

        public ProcessLicenseAllocationMode AllocationMode { get; set; }

        public int AllocationType { get; set; }

        public ProcessLicenseAllocationAction ProcessAction { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public List<int> Keys { get; set; } = new List<int>();
    }
}
