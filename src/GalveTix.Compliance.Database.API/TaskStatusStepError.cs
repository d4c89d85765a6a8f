namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The last error of a task's step: its message and its result code.
    /// </summary>
    public class TaskStatusStepError
    {
        public string Value { get; set; }

        public int Result { get; set; }
    }
}
