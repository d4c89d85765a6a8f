/*
 * Records a cloud provider's instance together with the compliance computer standing for it, its
 * host computer and its hardware, placement and lifecycle details. The optional columns are
 * nullable fields with a Nullable suffix. Some of them also have a read-only getter without the
 * suffix.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An instance that a cloud service provider runs, with the computer that stands for it.
    /// </summary>
    public class CloudServiceInstance : DatabaseObject
    {
        /// <summary>
        /// XPO generates this key, while InstanceCloudID holds the provider's own identifier for
        /// the instance.
        /// </summary>
        [Key(true)]
        public int CloudServiceInstanceID { get; set; }

        public string InstanceCloudID { get; set; }

        /// <summary>
        /// Both computer links may be absent, so check HasValue before using them as IDs.
        /// </summary>
        public int? ComplianceComputerIDNullable { get; set; }

        public int? HostComplianceComputerIDNullable { get; set; }

        public int CloudServiceProviderID { get; set; }

        public string ImageIDNullable { get; set; }

        /// <summary>
        /// This getter and the other read-only string getters return the Nullable field unchanged,
        /// so they can still be null and cannot be assigned to.
        /// </summary>
        public string ImageID
        {
            get { return ImageIDNullable; }
        }

        public string AccountNullable { get; set; }

        public string Account
        {
            get { return AccountNullable; }
        }

        public string NetworkIDNullable { get; set; }

        public string NetworkID
        {
            get { return NetworkIDNullable; }
        }

        public string MacAddressNullable { get; set; }

        /// <summary>
        /// Core and thread counts are optional, so a missing count stays null rather than zero.
        /// </summary>
        public int? CoreCountNullable { get; set; }

        public int? ThreadsPerCoreNullable { get; set; }

        public int? CloudServiceInstanceTypeIDNullable { get; set; }

        public int? AvailabilityZoneIDNullable { get; set; }

        public int? CloudServiceRegionIDNullable { get; set; }

        public int? VMEnabledStateIDNullable { get; set; }

        public int? InstanceTenancyIDNullable { get; set; }

        public DateTime? LaunchTimeNullable { get; set; }

        public string LifecycleModeNullable { get; set; }

        public string LifecycleMode
        {
            get { return LifecycleModeNullable; }
        }

        public string InstanceAffinityNullable { get; set; }

        public string HostIDNullable { get; set; }

        public string HostID
        {
            get { return HostIDNullable; }
        }
    }
}
