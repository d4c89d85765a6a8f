using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One step of a task run on a device: what it ran, with which credential, and what came of it.
    /// </summary>
    public class StatusStepDetails
    {
        public string Summary { get; set; }

        public bool Success { get; set; }

        public string CredentialUsed { get; set; }

        public List<string> Messages { get; set; }

        public string CommandLine { get; set; }

        public string LastError { get; set; }

        public string ProcessStandardOut { get; set; }

        public string ProcessStandardError { get; set; }
    }
}
