/*
 * One licence's row in a compliance list: its entitlements, its consumption, what remains
 * available, and whether it is in breach.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseComplianceListModel
    {
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public int Entitlements { get; set; }

        public int Consumption { get; set; }

        public int Available { get; set; }

        public bool InBreach { get; set; }
    }
}
