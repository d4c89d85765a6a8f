namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The IDs of operator settings (SettingNameID).
    /// </summary>
    public enum SettingNames
    {
        DaysToTrackTasks = 165
    }
}
