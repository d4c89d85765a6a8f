using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A step of a task's run on an inventory beacon.
    /// </summary>
    public class TaskExecutionStatusStep : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusStepID { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public int TaskStepID { get; set; }

        public Guid BeaconUID { get; set; }
    }
}
