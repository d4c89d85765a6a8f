namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tenant settings that the computer edit reads, by their SettingNameID.
    /// </summary>
    public enum ItemID
    {
        ShowContainers = 150,
        VM_SyncLocationWithVMHost = 151
    }
}
