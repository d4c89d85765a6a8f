namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A change in the history of an asset.
    /// </summary>
    public class AssetHistoryListModel : ComplianceHistoryI18N
    {
        public int AssetID { get; set; }
    }
}
