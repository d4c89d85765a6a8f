using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by computers, with the unsaved changes to it.
    /// </summary>
    public class LicenseEditModel_ComputerConsumption
    {
        public bool ShowArchivedComputers { get; set; }

        public ListChanges<string, LicenseComputerConsumptionEditModel> Consumption_Computers { get; set; } = new ListChanges<string, LicenseComputerConsumptionEditModel>();
    }
}
