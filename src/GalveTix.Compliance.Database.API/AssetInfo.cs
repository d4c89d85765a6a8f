namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The ID and the name of an asset, as another asset refers to it.
    /// </summary>
    public class AssetInfo
    {
        public int AssetID { get; set; }

        public string ShortDescriptionNullable { get; set; }

        public string ShortDescription
        {
            get { return ShortDescriptionNullable ?? string.Empty; }
        }
    }
}
