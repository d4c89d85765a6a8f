namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    public class BaselineImportResult
    {
    }
}
