/*
 * Describes a licence proposed to take a purchase's entitlements: which criteria it matched, its
 * MatchStrength and Priority, its purchased count and its maintenance setting.
 */
namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class CandidateLicenseListModel
    {
        public bool EnterpriseGroupMatched { get; set; }

        public string LicenseName { get; set; }

        public bool LicenseNameMatched { get; set; }

        public bool MaintenanceSettingsMatched { get; set; }

        public int MatchStrength { get; set; }

        public bool PrimaryApplicationMatched { get; set; }

        public int Priority { get; set; }

        public int Purchased { get; set; }

        public int SoftwareLicenseID { get; set; }

        public bool AllowMaintenanceToExpire { get; set; }
    }
}
