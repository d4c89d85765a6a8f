using System;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of one licence, as the core logic loads and saves them.
    /// </summary>
    public class LicensePropertyAdapter
    {
        public bool AccessAllowed { get; set; }

        public string ActiveMaintenanceCount { get; set; }

        public int? AdditionalBulkUsersExternal { get; set; }

        public int? AdditionalBulkUsersInfrequent { get; set; }

        public int? AdditionalBulkUsersRegular { get; set; }

        public int AdjustedConsumption { get; set; }

        public bool? AllowExternalRoamingUse { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public bool AllowMaintenanceToExpire { get; set; }

        public string AlternateNonInventoriedUsers { get; set; }

        public bool AlwaysInstalled { get; set; }

        public string AutoSynchronized { get; set; }

        public int Availablity { get; set; }

        public string BreachReason { get; set; }

        public int CalculatedConsumption { get; set; }

        public GroupEx Category { get; set; }

        public int ChargeBackPeriodTypeID { get; set; }

        public decimal ChargeBackPrice { get; set; }

        public string CloudProviders { get; set; }

        public string Comments { get; set; }

        public bool CopyEditionAndVersion { get; set; }

        public int? Cores { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Department { get; set; }

        public int DurationID { get; set; }

        public int EndOfLifeReasonID { get; set; }

        public string EndOfLifeRecipient { get; set; }

        public string ExemptCALs { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public int GroupAllocationPurchaseRollupTypeID { get; set; }

        public int GroupAllocationReportingTypeID { get; set; }

        public int GroupAllocationTypeID { get; set; }

        public InheritFromContract InheritLicenseConsumptionFromContract { get; set; }

        public InheritFromContract InheritLicenseMobilityFromContract { get; set; }

        public InheritFromContract InheritLicensingOnVMHostsFromContract { get; set; }

        public InheritFromContract InheritProcessorLimitsFromContract { get; set; }

        public InheritFromContract InheritRightsOfMultipleUseFromContract { get; set; }

        public InheritFromContract InheritRightsOfSecondUseFromContract { get; set; }

        public bool IsMultiEdit { get; set; }

        public bool IsNew { get; set; }

        public string LastCalculatedNUPMinimum { get; set; }

        public DateTime? LastConsumedDate { get; set; }

        public SoftwareLicense License { get; set; }

        public string LicenseEdition { get; set; }

        public int LicenseID { get; set; }

        public string LicenseKey { get; set; }

        public int LicenseKeyTypeID { get; set; }

        public string LicenseName { get; set; }

        public int LicensePurchaseTypeID { get; set; }

        public int LicenseStatusID { get; set; }

        public int LicenseTypeID { get; set; }

        public string LicenseVersion { get; set; }

        public int? LicensesAssigned { get; set; }

        public string LicensesFromRelatedPurchaseOrderDetails { get; set; }

        public string LicensesGroupAssigned { get; set; }

        public int? LicensesInstalled { get; set; }

        public string LicensesPurchased { get; set; }

        public int? LicensesUsed { get; set; }

        public CheckboxNumeric LimitDeviceInstallation { get; set; }

        public CheckboxNumeric LimitUserInstallation { get; set; }

        public CheckboxNumeric LimitVirtualizationInstallation { get; set; }

        public GroupEx Location { get; set; }

        public ComplianceUser Manager { get; set; }

        public string ManuallySetComplianceStatus { get; set; }

        public DateTime? MeasurementDate { get; set; }

        public int? MinimumNumberOfLicensesPerVM { get; set; }

        public bool OverridedConsumption { get; set; }

        public string PURLComment { get; set; }

        public string PURSavings { get; set; }

        public int? PeakConsumed { get; set; }

        public int? Processors { get; set; }

        public Vendor Publisher { get; set; }

        public decimal PurchasePrice { get; set; }

        public string RawInstallations { get; set; }

        public int RawUserCount { get; set; }

        public decimal ResalePrice { get; set; }

        public string ResourceUnitsConsumed { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int SAPTypeID { get; set; }

        public GroupExtendedCollection ScopeGroups { get; set; }

        public bool SecondUsageAtHome { get; set; }

        public bool SecondUsageWorkLaptop { get; set; }

        public string SelectedCloudServiceProviders { get; set; }

        public string SerialNumber { get; set; }

        public int SoftwareLicenseComplianceStatusID { get; set; }

        public SoftwareLicenseMetricInfo SoftwareLicenseMetric { get; set; }

        public SoftwareLicensePointsRuleSet SoftwareLicensePointsRuleSet { get; set; }

        public int SoftwareLicensePointsRuleSetID { get; set; }

        public SoftwareLicensePropertyValueCollection SoftwareLicensePropertyValueCollection { get; set; }

        public SoftwareLicenseType SoftwareLicenseType { get; set; }

        public int TargetOperatingSystemTypeID { get; set; }

        public string TierCode { get; set; }

        public int TierTypeID { get; set; }

        public int? TotalLicenses { get; set; }

        public string TrueUp { get; set; }

        public int UnlimitedConsumption { get; set; }

        public SoftwareLicenseUseRight UseRight { get; set; }

        public SoftwareLicenseUseRightIBM UseRightIBM { get; set; }

        public bool UseRightsAutoUpdated { get; set; }

        public decimal? UserMultiplierExternal { get; set; }

        public decimal? UserMultiplierInfrequent { get; set; }

        public int? VirtualApplicationAccessMaximumUsagePeriod { get; set; }
    }
}
