/*
 * The fields come in two matching sets, LastSuccess… and LastFailure…, and each set describes one
 * run: its beacon, time, summary, list, rule, credential, steps and messages. Each step is a
 * StatusStepDetails. The list properties have no initializer, so they stay null until they are
 * set.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The last success and the failures since of one kind of task run on a device.
    /// </summary>
    public class StatusDetails
    {
        /// <summary>
        /// The kind of task that both the success and the failure belong to.
        /// </summary>
        public int TaskTypeId { get; set; }

        public string LastSuccessBeacon { get; set; }

        public DateTime? LastSuccessDateTime { get; set; }

        public string LastSuccessSummary { get; set; }

        public List<string> LastSuccessList { get; set; }

        public string LastSuccessRule { get; set; }

        public List<StatusStepDetails> LastSuccessSteps { get; set; }

        public List<string> LastSuccessMessages { get; set; }

        public string LastSuccessCredential { get; set; }

        public string LastFailureBeacon { get; set; }

        public DateTime? LastFailureDateTime { get; set; }

        public string LastFailureSummary { get; set; }

        public List<string> LastFailureList { get; set; }

        public string LastFailureRule { get; set; }

        public List<StatusStepDetails> LastFailureSteps { get; set; }

        public List<string> LastFailureMessages { get; set; }

        public string LastFailureCredential { get; set; }

        public DateTime? RecentStatusDate { get; set; }
    }
}
