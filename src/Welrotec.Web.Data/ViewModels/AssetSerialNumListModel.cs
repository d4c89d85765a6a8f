namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An asset with the serial number of another asset.
    /// </summary>
    public class AssetSerialNumListModel
    {
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }

        public string SerialNumber { get; set; }
    }
}
