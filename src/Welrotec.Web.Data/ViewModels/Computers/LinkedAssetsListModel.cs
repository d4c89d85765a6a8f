namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// An asset that a computer may be linked to.
    /// </summary>
    public class LinkedAssetsListModel
    {
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }

        /// <summary>
        /// Whether the asset's type is one whose assets are managed (linked to inventory).
        /// </summary>
        public bool ManagedType { get; set; }
    }
}
