namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An asset found by a search.
    /// </summary>
    public class AssetSearchModel
    {
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
