using System;
using System.Collections.Generic;
using Welrotec.Web.Data.DataModels;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An event of the activity log with what it reported and its targets.
    /// </summary>
    public class ActivityLogDetailedModel
    {
        public int EventID { get; set; }

        public int ActivityTypeID { get; set; }

        public int EventTypeID { get; set; }

        public string SourceName { get; set; }

        public string Parameters { get; set; }

        public DateTime EventDate { get; set; }

        public List<ActivityLogTargetsModel> Targets { get; set; }
    }
}
