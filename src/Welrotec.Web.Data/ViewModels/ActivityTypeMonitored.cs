using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An activity type whose task executions are monitored, with its name.
    /// </summary>
    public class ActivityTypeMonitored
    {
        [Key]
        public int ActivityTypeId { get; set; }

        public string DefaultValue { get; set; }
    }
}
