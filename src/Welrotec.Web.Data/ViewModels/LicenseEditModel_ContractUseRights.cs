using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: contract use rights.
    /// </summary>
    public class LicenseEditModel_ContractUseRights
    {
        public StringWithKey<int> DowngradeToEdition { get; set; }

        public StringWithKey<int> DowngradeToVersion { get; set; }

        public StringWithKey<int> UpgradeToVersion { get; set; }
    }
}
