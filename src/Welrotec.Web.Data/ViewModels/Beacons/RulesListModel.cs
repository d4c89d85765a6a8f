/*
 * One row of the beacon rules list. It gathers the rule's action, status, schedule and sites with
 * the results of its current and last runs: device counts, per-step results, adoption results,
 * ports, beacon servers, discovery steps and IP ranges. No constructor calls Initialize, so
 * StatusVal and ScheduleDetails stay null until Initialize runs or they are set.
 */
using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// A beacon rule in the list of rules: its action, schedule, status (0 enabled, 1 disabled) and the results of its runs.
    /// </summary>
    public class RulesListModel
    {
        public int RuleID { get; set; }

        public string RuleName { get; set; }

        public string Action { get; set; }

        public int BeaconRuleActionID { get; set; }

        public StringWithKey<int> StatusVal { get; set; }

        public SchedulesListModel ScheduleDetails { get; set; }

        /// <summary>
        /// The sites the rule targets.
        /// </summary>
        public string[] Sites { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public string TaskName { get; set; }

        public int EventTypeStatusID { get; set; }

        public string EventTypeStatusName { get; set; }

        public DateTime? LastRunDateStarted { get; set; }

        public int LastRunDiscoveredDevices { get; set; }

        public int LastRunEventTypeStatusID { get; set; }

        public string LastRunEventTypeStatusName { get; set; }

        /// <summary>
        /// Failures of the last run; FailedDevices holds those of the current run.
        /// </summary>
        public int LastRunFailedDevices { get; set; }

        public int FailedDevices { get; set; }

        public int LastRunInventoredDevices { get; set; }

        public int LastRunSkippedDevices { get; set; }

        public int LastRunTaskExecutionStatusID { get; set; }

        public string LastRunTaskName { get; set; }

        public int UsedBeacons { get; set; }

        public int TotalBeacons { get; set; }

        public bool IsLogFileAvailable { get; set; }

        /// <summary>
        /// Adoption counts of the current run, one entry per result row.
        /// </summary>
        public List<RuleAdoptionResultsModel> CurrentRunAdoptionResults { get; set; }

        /// <summary>
        /// Sets, so a port or beacon server appears only once per rule.
        /// </summary>
        public HashSet<string> Ports { get; set; }

        public HashSet<string> BeaconServers { get; set; }

        /// <summary>
        /// The steps of the rule's run that are present, each at most once.
        /// </summary>
        public HashSet<InventoryType> DiscoveryTypes { get; set; }

        /// <summary>
        /// Each range is marked as taken in or left out by its Include flag.
        /// </summary>
        public IEnumerable<IPAddressRange> IPAddressRanges { get; set; }

        public IEnumerable<RuleExecutionResultsModel> CurrentRunResults { get; set; }

        /// <summary>
        /// Per-step results of the last run, set apart from the current run's.
        /// </summary>
        public IEnumerable<RuleExecutionResultsModel> LastRunResults { get; set; }

        /// <summary>
        /// Sets the rule's status and schedule to their empty state.
        /// </summary>
        public void Initialize()
        {
            // Key 0 means enabled.
            StatusVal = new StringWithKey<int>(0);
            ScheduleDetails = new SchedulesListModel();
        }
    }
}
