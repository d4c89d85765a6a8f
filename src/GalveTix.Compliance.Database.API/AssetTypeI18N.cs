namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset type with its name in the operator's language (a view).
    /// </summary>
    public class AssetTypeI18N
    {
        public int AssetTypeID { get; set; }

        public string AssetTypeName { get; set; }

        public bool ManagedType { get; set; }

        public int BitwiseValue { get; set; }
    }
}
