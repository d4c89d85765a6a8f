using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A check of an Oracle option's feature usage statistics in an instance, as inventory reported it.
    /// </summary>
    public class OracleFeatureEvidence : DatabaseObject
    {
        [Key(true)]
        public int OracleFeatureEvidenceID { get; set; }

        public int InstanceID { get; set; }

        public int OptionSoftwareTitleID { get; set; }

        public string FeatureName { get; set; }

        /// <summary>
        /// The check's key, such as OT_BASIC_CHECK.
        /// </summary>
        public string EvidenceKey { get; set; }

        public string MessageKey { get; set; }

        public string Value1 { get; set; }

        public string Value2 { get; set; }

        public string Value3 { get; set; }

        public string Value4 { get; set; }

        public string Value5 { get; set; }

        public bool Used { get; set; }

        public string HostName { get; set; }

        public bool IsLocal { get; set; }

        public DateTime ScanDate { get; set; }
    }
}
