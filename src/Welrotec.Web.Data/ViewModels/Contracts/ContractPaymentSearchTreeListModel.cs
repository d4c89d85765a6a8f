namespace Welrotec.Web.Data.ViewModels.Contracts
{
    public class ContractPaymentSearchTreeListModel
    {
    }
}
