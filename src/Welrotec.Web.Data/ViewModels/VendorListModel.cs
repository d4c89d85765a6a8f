/*
 * Holds a vendor's ID and name for a list of vendors.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class VendorListModel
    {
        public int VendorID { get; set; }

        public string Name { get; set; }
    }
}
