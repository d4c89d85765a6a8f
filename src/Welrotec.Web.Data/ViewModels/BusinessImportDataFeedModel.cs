namespace Welrotec.Web.Data.ViewModels
{
    public class BusinessImportDataFeedModel
    {
    }
}
