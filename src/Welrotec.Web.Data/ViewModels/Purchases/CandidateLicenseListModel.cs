namespace Welrotec.Web.Data.ViewModels.Purchases
{
    public class CandidateLicenseListModel
    {
        public string EnterpriseGroupMatched { get; set; }

        public string LicenseName { get; set; }

        public string LicenseNameMatched { get; set; }

        public string MaintenanceSettingsMatched { get; set; }

        public int MatchStrength { get; set; }

        public string PrimaryApplicationMatched { get; set; }

        public string Priority { get; set; }

        public string Purchased { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
