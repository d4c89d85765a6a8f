namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Whether the operator follows the tasks of an activity type.
    /// </summary>
    public class ActivityTypeSettingsModel
    {
        public int ActivityTypeID { get; set; }

        public string ActivityMessage { get; set; }

        public bool Enabled { get; set; }
    }
}
