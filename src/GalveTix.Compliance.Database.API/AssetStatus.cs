namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of assets that the computer lists name.
    /// </summary>
    public enum AssetStatus
    {
        DiscardedAsset = 5,
        DiscardedInventory = 6
    }
}
