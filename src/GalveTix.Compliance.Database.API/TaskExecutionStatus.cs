using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A run of a beacon rule's task.
    /// </summary>
    public class TaskExecutionStatus : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusID { get; set; }

        public int BeaconRuleID { get; set; }

        public string TaskName { get; set; }

        public DateTime DateStarted { get; set; }

        public DateTime? DateEnded { get; set; }
    }
}
