/*
 * Links a vendor, by ID, to one contract with its contract number and name.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class VendorContractsListModel
    {
        public int VendorID { get; set; }

        public int ContractID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }
    }
}
