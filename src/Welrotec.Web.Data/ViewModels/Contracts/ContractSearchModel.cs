namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A contract found by a search for contracts.
    /// </summary>
    public class ContractSearchModel
    {
        public int ContractId { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }
    }
}
