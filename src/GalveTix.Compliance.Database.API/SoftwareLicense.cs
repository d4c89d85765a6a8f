using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A software licence.
    /// </summary>
    public class SoftwareLicense : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseID { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public string BusinessUnitID { get; set; }

        public string CategoryID { get; set; }

        public string CostCenterID { get; set; }

        public bool CoverInstallsOnVirtualMachines { get; set; }

        public DateTime? CreationDate { get; set; }

        public string CreationUser { get; set; }

        public bool IsNumberOfAllowedProcessorsPerHostNull { get; set; }

        public bool IsSoftwareLicensePointsRuleSetIDNull { get; set; }

        public int LicenseTypeID { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        public bool LimitVirtualInstallsIncludesHost { get; set; }

        public string LocationID { get; set; }

        public int ManagerID { get; set; }

        public int MinimumNumberOfProcessors { get; set; }

        public string MinimumNumberOfUsers { get; set; }

        public bool MinimumNumberOfUsersMultipliedByProcessors { get; set; }

        public string Name { get; set; }

        public int NumberOfAllowedProcessorsPerHost { get; set; }

        public int? NumberOfAllowedProcessorsPerHostNullable { get; set; }

        public int? NumberOfAllowedVirtualInstalls { get; set; }

        public int NumberOfSockets { get; set; }

        public int? OracleLegacyLicenseTypeIDNullable { get; set; }

        public bool PublisherID { get; set; }

        public int? PublisherIDNullable { get; set; }

        public string SaasManagerLicenseID { get; set; }

        public int SoftwareLicenseMetricID { get; set; }

        public int? SoftwareLicenseMetricIDNullable { get; set; }

        public int? SoftwareLicenseTierTypeIDNullable { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public string UpdatedUser { get; set; }

        public bool UseHostProcessorInformation { get; set; }

        public bool AllowMaintenanceToExpire { get; set; }

        public bool UseRightsAutoUpdated { get; set; }
    }
}
