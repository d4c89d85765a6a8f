namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class CALLicenseSummaryModel
    {
    }
}
