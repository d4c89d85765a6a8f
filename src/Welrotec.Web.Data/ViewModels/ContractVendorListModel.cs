/*
 * Holds one vendor row for a list: the vendor's ID and its name.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ContractVendorListModel
    {
        public int VendorID { get; set; }

        public string Name { get; set; }
    }
}
