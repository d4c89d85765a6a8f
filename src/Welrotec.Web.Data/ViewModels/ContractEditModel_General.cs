namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The vendor and the related contracts of a contract, as its edit page shows them.
    /// </summary>
    public class ContractEditModel_General
    {
        public int? PrimaryVendorId { get; set; }

        public string PrimaryVendor { get; set; }

        public int? MasterContractId { get; set; }

        public string MasterContract { get; set; }

        public int? PreviousContractId { get; set; }

        public string PreviousContract { get; set; }
    }
}
