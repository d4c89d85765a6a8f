using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by devices of client access licences, with the unsaved changes to it.
    /// </summary>
    public class LicenseEditModel_CALConsumptionDevice
    {
        public ListChanges<string, LicenseCALDeviceConsumptionEditModel> Consumption_Device { get; set; } = new ListChanges<string, LicenseCALDeviceConsumptionEditModel>();
    }
}
