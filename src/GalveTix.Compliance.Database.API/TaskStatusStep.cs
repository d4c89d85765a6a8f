using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of one step of a task that a beacon ran: the command, the credential it ran with, its output and its last error.
    /// </summary>
    public class TaskStatusStep
    {
        public TaskStatusStep()
        {
            Messages = new List<string>();
        }

        public string DetailedStatusString { get; set; }

        public bool Success { get; set; }

        public string Credential { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Message")]
        public List<string> Messages { get; set; }

        public string CommandLine { get; set; }

        public TaskStatusStepError LastError { get; set; }

        public string ProcessStdOut { get; set; }

        public string ProcessStdErr { get; set; }

        public bool isSuccess()
        {
            return Success;
        }
    }
}
