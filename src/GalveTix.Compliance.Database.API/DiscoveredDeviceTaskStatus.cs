using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of a task that a beacon ran on a discovered device.
    /// </summary>
    public class DiscoveredDeviceTaskStatus : DatabaseObject
    {
        [Key(true)]
        public int DiscoveredDeviceTaskStatusID { get; set; }

        public int DeviceID { get; set; }

        public int TaskTypeID { get; set; }

        public DateTime? StartDateTime { get; set; }

        public bool Success { get; set; }

        /// <summary>
        /// The task's status, as the XML that <see cref="TaskStatus.FromXML"/> reads.
        /// </summary>
        public string DetailedStatus { get; set; }

        public int? BeaconRuleIDNullable { get; set; }

        public int BeaconRuleID
        {
            get { return BeaconRuleIDNullable ?? 0; }
            set { BeaconRuleIDNullable = value; }
        }

        public bool IsBeaconRuleIDNull
        {
            get { return BeaconRuleIDNullable == null; }
        }

        public Guid? BeaconUIDNullable { get; set; }

        public Guid BeaconUID
        {
            get { return BeaconUIDNullable ?? Guid.Empty; }
            set { BeaconUIDNullable = value; }
        }

        public bool IsBeaconUIDNull
        {
            get { return BeaconUIDNullable == null; }
        }
    }
}
