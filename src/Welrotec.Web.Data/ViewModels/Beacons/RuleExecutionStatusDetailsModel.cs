using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The result of a beacon rule's run on one beacon.
    /// </summary>
    public class RuleExecutionStatusDetailsModel
    {
        public int TaskExecutionStatusID { get; set; }

        public string BeaconName { get; set; }

        public string TaskStepName { get; set; }

        public string Status { get; set; }

        public DateTime? DateStarted { get; set; }

        public DateTime? DateEnded { get; set; }
    }
}
