namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer that is to be the inventory of an asset.
    /// </summary>
    public class ComputerAssetMatch
    {
        public int AssetID { get; set; }

        public int NewComputerID { get; set; }
    }
}
