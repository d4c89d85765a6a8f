/*
 * Holds a flat record of a beacon rule and its run state. Values that RulesListModel keeps as
 * sets, lists or models arrive here as single strings or counters. Ports, the schedule, the filter
 * and the IP ranges are text (two of them XML), and the adoption results of one run are plain
 * counts.
 */
using System;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon rule with its action, schedule and the state of its current and last run.
    /// </summary>
    public class TasksAndRulesModel
    {
        public int BeaconRuleID { get; set; }

        public string RuleName { get; set; }

        public bool Internal { get; set; }

        /// <summary>
        /// Says whether the rule is included, apart from the Include flags of its IP ranges.
        /// </summary>
        public bool Include { get; set; }

        public int BeaconRuleActionID { get; set; }

        /// <summary>
        /// The schedule held as a string rather than as SchedulesListModel.
        /// </summary>
        public string BeaconScheduleData { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public string TaskName { get; set; }

        public int EventTypeStatusID { get; set; }

        public string EventTypeStatusName { get; set; }

        public DateTime? LastRunDateStarted { get; set; }

        public int LastRunDiscoveredDevices { get; set; }

        public int LastRunEventTypeStatusID { get; set; }

        public string LastRunEventTypeStatusName { get; set; }

        public int LastRunFailedDevices { get; set; }

        /// <summary>
        /// Failures of the current run, next to LastRunFailedDevices.
        /// </summary>
        public int FailedDevices { get; set; }

        public int LastRunInventoredDevices { get; set; }

        public int LastRunSkippedDevices { get; set; }

        public int LastRunTaskExecutionStatusID { get; set; }

        public string LastRunTaskName { get; set; }

        public int UsedBeacons { get; set; }

        public int TotalBeacons { get; set; }

        public bool IsLogFileAvailable { get; set; }

        /// <summary>
        /// Tells whether the adoption counts below hold data.
        /// </summary>
        public bool IsAdoptionDataAvailable { get; set; }

        public int AdoptionDevicesAdopted { get; set; }

        public int AdoptionDevicesAlreadyAdopted { get; set; }

        public int AdoptionDevicesSkipped { get; set; }

        public int AdoptionDevicesTargeted { get; set; }

        public int AdoptionDevicesFailed { get; set; }

        /// <summary>
        /// All of the rule's ports in one string, where RulesListModel keeps a set.
        /// </summary>
        public string Ports { get; set; }

        public string FilterXml { get; set; }

        public string IPAddressRangesXml { get; set; }
    }
}
