namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A sub-asset of an asset.
    /// </summary>
    public class SubAssetsListModel
    {
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
