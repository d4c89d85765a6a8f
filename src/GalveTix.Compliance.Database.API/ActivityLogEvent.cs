using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An event written to the activity log: where it came from, what it was about, and what it reported.
    /// </summary>
    public class ActivityLogEvent : DatabaseObject
    {
        [Key(true)]
        public int ActivityLogEventID { get; set; }

        /// <summary>
        /// The kind of activity whose logger wrote the event.
        /// </summary>
        public int ActivityTypeID { get; set; }

        public int SourceTypeID { get; set; }

        public string SourceName { get; set; }

        public int TargetTypeID { get; set; }

        public string TargetName { get; set; }

        public int EventTypeID { get; set; }

        public Guid SessionUID { get; set; }

        /// <summary>
        /// The reported parameters, as "type=value" pairs, one a line.
        /// </summary>
        public string Parameters { get; set; }

        public DateTime EventDate { get; set; }
    }
}
