using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by users, with the unsaved changes to it.
    /// </summary>
    public class LicenseEditModel_UserConsumption
    {
        public ListChanges<int, LicenseUserConsumptionEditModel> Consumption_Users { get; set; } = new ListChanges<int, LicenseUserConsumptionEditModel>();
    }
}
