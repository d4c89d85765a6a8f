/*
 * Holds one rule of a points rule set as its edit form takes it: the rule's points and the
 * computer conditions it applies to. PointsRuleSetEditModel.PointsRules carries rules of this type
 * as the changes made on the page.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// A rule of a points rule set on its edit form.
    /// </summary>
    public class PointsRuleEditModel
    {
        public int PointsRuleID { get; set; }

        public int PointsRuleSetID { get; set; }

        public string PointsRuleName { get; set; }

        public bool IsCustom { get; set; }

        public bool IsShared { get; set; }

        public int Points { get; set; }

        public string ProcessorType { get; set; }

        public string ComputerModelNumber { get; set; }

        /// <summary>
        /// Each Min and Max pair below is nullable, so either bound can be left empty on the form.
        /// </summary>
        public int? MinSockets { get; set; }

        public int? MaxSockets { get; set; }

        public int? MinCoresPerSocket { get; set; }

        public int? MaxCoresPerSocket { get; set; }

        public int? MinCores { get; set; }

        public int? MaxCores { get; set; }

        public int? MinProcessors { get; set; }

        public int? MaxProcessors { get; set; }

        public int? MinClockSpeed { get; set; }

        public int? MaxClockSpeed { get; set; }

        /// <summary>
        /// Purchase date range, with either end optional like the bounds above.
        /// </summary>
        public DateTime? EarliestPurchaseDate { get; set; }

        public DateTime? LatestPurchaseDate { get; set; }

        public int? MinResource { get; set; }

        public int? MaxResource { get; set; }

        public int? MinUsers { get; set; }

        public int? MaxUsers { get; set; }

        /// <summary>
        /// IDs of the cloud providers chosen on the form. It is not set to a list by default.
        /// </summary>
        public List<int> ListOfSelectedCloudProviderIds { get; set; }

        public HostedLocationOptionsModel HostedLocationOptions { get; set; }
    }
}
