/*
 * Extends the history entry type with the ID of the vendor it concerns.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class VendorHistoryListModel : ComplianceHistoryI18N
    {
        public int VendorID { get; set; }
    }
}
