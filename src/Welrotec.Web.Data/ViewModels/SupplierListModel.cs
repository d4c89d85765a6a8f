/*
 * A supplier in a list: its vendor ID and name.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class SupplierListModel
    {
        public int VendorID { get; set; }

        public string Name { get; set; }
    }
}
