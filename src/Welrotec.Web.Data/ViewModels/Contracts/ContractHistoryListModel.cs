namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// A change of a contract, as the contract's history lists it.
    /// </summary>
    public class ContractHistoryListModel : ComplianceHistoryI18N
    {
        public int ContractID { get; set; }
    }
}
