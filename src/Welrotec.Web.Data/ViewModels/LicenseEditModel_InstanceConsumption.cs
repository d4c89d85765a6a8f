using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's consumption by Oracle instances, with the unsaved changes to it.
    /// </summary>
    public class LicenseEditModel_InstanceConsumption
    {
        public ListChanges<string, LicenseOracleInstanceConsumptionEditModel> Consumption_Instances { get; set; } = new ListChanges<string, LicenseOracleInstanceConsumptionEditModel>();
    }
}
