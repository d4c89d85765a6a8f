/*
 * A product of a software licence in a list, by its ID.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseProductListModel
    {
        public int SoftwareTitleProductID { get; set; }
    }
}
