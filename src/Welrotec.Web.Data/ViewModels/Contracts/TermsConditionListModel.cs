namespace Welrotec.Web.Data.ViewModels.Contracts
{
    public class TermsConditionListModel
    {
    }
}
