namespace Welrotec.Web.Data.DataModels
{
    /// <summary>
    /// A target of an activity log event.
    /// </summary>
    public class ActivityLogTargetsModel
    {
        public int EventID { get; set; }

        public int TargetTypeID { get; set; }

        public string TargetName { get; set; }
    }
}
