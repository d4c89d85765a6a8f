using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A step of a task's execution (for a beacon rule's run, on one inventory beacon), with its state, the devices
    /// it succeeded and failed on, and the log file saved for it.
    /// </summary>
    public class TaskExecutionStatusStep : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusStepID { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public int TaskStepID { get; set; }

        public int EventTypeStatusID { get; set; }

        public byte[] LogFile { get; set; }

        public Guid BeaconUID { get; set; }

        public string Status { get; set; }

        public DateTime DateStarted { get; set; }

        public DateTime? DateEnded { get; set; }

        public int DevicesSucceeded { get; set; }

        public int DevicesFailed { get; set; }
    }
}
