using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An event of the tenant's activity log: its severity, category, source and target, when and by whom.
    /// </summary>
    public class ActivityEvent : DatabaseObject
    {
        [Key(true)]
        public int ActivityEventID { get; set; }

        public int EventTypeID { get; set; }

        public int EventCategoryID { get; set; }

        public int? EventSourceTypeID { get; set; }

        public string EventSource { get; set; }

        public int? EventTargetTypeID { get; set; }

        public string EventTarget { get; set; }

        public string OperatorLogin { get; set; }

        public DateTime EventDate { get; set; }
    }
}
