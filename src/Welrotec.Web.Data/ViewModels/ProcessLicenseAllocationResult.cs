using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// What a licence allocation calculation changes, or would change: the licences it allocates
    /// installations to or exempts them from.
    /// </summary>
    public class ProcessLicenseAllocationResult
    {
        public ProcessLicenseAllocationResult(ProcessLicenseAllocationInstallationModel allocationModel)
        {
            AllocationModel = allocationModel;
            Changes = new List<ProcessLicenseAllocationChanges>();
        }

        public ProcessLicenseAllocationInstallationModel AllocationModel { get; private set; }

        public List<ProcessLicenseAllocationChanges> Changes { get; private set; }

        public int AllocationsAdded
        {
            get { return Changes.Sum(c => c.AllocationsAdded); }
        }

        public int ExemptionsAdded
        {
            get { return Changes.Sum(c => c.ExemptionsAdded); }
        }

        /// <summary>
        /// Takes in the changes to the licences.
        /// </summary>
        public void UpdateFromChanges(IEnumerable<ProcessLicenseAllocationChanges> changes)
        {
            Changes.AddRange(changes);
        }
    }
}
