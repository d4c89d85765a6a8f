using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A kind of activity that the task execution status reports on.
    /// </summary>
    public class ActivityType : DatabaseObject
    {
        [Key]
        public int ActivityTypeID { get; set; }

        public string ActivityMessageResource { get; set; }

        public bool IsMonitored { get; set; }
    }
}
