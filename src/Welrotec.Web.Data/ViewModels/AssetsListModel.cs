namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An asset in the asset lists.
    /// </summary>
    public class AssetsListModel
    {
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }

        public bool ManagedType { get; set; }

        public int? AssetComplianceStatusID { get; set; }
    }
}
