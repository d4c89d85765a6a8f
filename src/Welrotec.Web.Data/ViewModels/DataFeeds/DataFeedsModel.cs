namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    /// <summary>
    /// The data feeds page: its texts, such as the entries of the beacon versions to download, are in its resources.
    /// </summary>
    public class DataFeedsModel
    {
    }
}
