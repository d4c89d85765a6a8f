namespace Welrotec.Web.Data.ViewModels
{
    public class AssetsEditModel
    {
        /// <summary>
        /// The asset types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedAssetTypeIDsForCPW { get; set; }
    }
}
