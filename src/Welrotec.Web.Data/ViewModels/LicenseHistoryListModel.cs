/*
 * Adds the licence's ID to a ComplianceHistoryI18N history entry.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseHistoryListModel : ComplianceHistoryI18N
    {
        public int SoftwareLicenseID { get; set; }
    }
}
