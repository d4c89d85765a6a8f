namespace Welrotec.Beacon.Data.InventorySettingsProvider
{
    /// <summary>
    /// The forms in which the inventory settings are given.
    /// </summary>
    public enum InventorySettingType
    {
        File
    }
}
