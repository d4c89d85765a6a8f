using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by users of client access licences, with the unsaved changes to it.
    /// </summary>
    public class LicenseEditModel_CALConsumptionUser
    {
        public ListChanges<string, LicenseCALUserConsumptionEditModel> Consumption_Users { get; set; } = new ListChanges<string, LicenseCALUserConsumptionEditModel>();
    }
}
