using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of the activity log: an event written by an activity logger.
    /// </summary>
    public class ActivityLogListModel
    {
        public int EventID { get; set; }

        public int ActivityTypeID { get; set; }

        public int EventTypeID { get; set; }

        public string SourceName { get; set; }

        public string TargetName { get; set; }

        public DateTime EventDate { get; set; }
    }
}
