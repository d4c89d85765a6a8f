/*
 * One licensed product: its name, description, whether it is subscribed and its sort order.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class FNMPLicenseProductModel
    {
        public string Description { get; set; }

        public bool IsSubscribed { get; set; }

        public string ProductName { get; set; }

        public int SortOrder { get; set; }
    }
}
