using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A step of a task's execution, with its state and the log file saved for it.
    /// </summary>
    public class TaskExecutionStatusStep : DatabaseObject
    {
        [Key(true)]
        public int TaskExecutionStatusStepID { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public int TaskStepID { get; set; }

        public int EventTypeStatusID { get; set; }

        public byte[] LogFile { get; set; }
    }
}
