using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A rule of a points rule set: the points that a computer of the processor, model, sockets, cores,
    /// clock speed, purchase date, resources, users and hosting that it covers counts.
    /// </summary>
    public class SoftwareLicensePointsRule : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicensePointsRuleID { get; set; }

        public int SoftwareLicensePointsRuleSetID { get; set; }

        public string Description { get; set; }

        public bool IsCustom { get; set; }

        public int Points { get; set; }

        public string ProcessorType { get; set; }

        public string ComputerModelNo { get; set; }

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

        public DateTime? MinPurchaseDateNullable { get; set; }

        public DateTime? MaxPurchaseDateNullable { get; set; }

        public int? MinResource { get; set; }

        public int? MaxResource { get; set; }

        public int? MinUsers { get; set; }

        public int? MaxUsers { get; set; }

        public bool CoverOnPremise { get; set; }

        public bool CoverAllCloudProviders { get; set; }

        /// <summary>
        /// The IDs of the cloud service providers that the rule covers; they are kept in the table
        /// SoftwareLicensePointsRuleCloudServiceProvider, not in this row.
        /// </summary>
        public List<int> CloudServiceProviders { get; set; }
    }
}
