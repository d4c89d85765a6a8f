/*
 * Maps one software licence record as persistent properties covering its terms, processor and
 * virtual-machine limits, metering, prices, lifecycle and the terms it inherits from contracts.
 * Four nullable columns appear under two names: the XNullable property holds the stored value,
 * while the plain X property reads null as 0 and writes into the nullable, so any assignment
 * through it stores a non-null value. Two IsXNull flags report whether such a nullable is null,
 * and they can only clear it. The other nullable columns have no plain accessor and are read as
 * they are.
 */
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
        /// <summary>
        /// Key(true) marks the ID as generated by the store on insert rather than set by the
        /// caller.
        /// </summary>
        [Key(true)]
        public int SoftwareLicenseID { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public string BusinessUnitID { get; set; }

        public string CategoryID { get; set; }

        public string CostCenterID { get; set; }

        public bool CoverInstallsOnVirtualMachines { get; set; }

        /// <summary>
        /// A plain DateTime, so an unset creation date reads as DateTime.MinValue rather than null;
        /// ExpiryDate and RetirementDate are nullable instead.
        /// </summary>
        public DateTime CreationDate { get; set; }

        public string CreationUser { get; set; }

        /// <summary>
        /// Reads true while NumberOfAllowedProcessorsPerHostNullable is null. Assigning true clears
        /// that value and assigning false does nothing, so a value comes back only through
        /// NumberOfAllowedProcessorsPerHost or the nullable.
        /// </summary>
        public bool IsNumberOfAllowedProcessorsPerHostNull
        {
            get { return NumberOfAllowedProcessorsPerHostNullable == null; }
            set
            {
                if (value)
                {
                    NumberOfAllowedProcessorsPerHostNullable = null;
                }
            }
        }

        /// <summary>
        /// Works as IsNumberOfAllowedProcessorsPerHostNull does, for
        /// SoftwareLicensePointsRuleSetIDNullable: true clears it and false is ignored.
        /// </summary>
        public bool IsSoftwareLicensePointsRuleSetIDNull
        {
            get { return SoftwareLicensePointsRuleSetIDNullable == null; }
            set
            {
                if (value)
                {
                    SoftwareLicensePointsRuleSetIDNullable = null;
                }
            }
        }

        public int LicenseTypeID { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        public bool LimitVirtualInstallsIncludesHost { get; set; }

        public string LocationID { get; set; }

        public int ManagerID { get; set; }

        public int MinimumNumberOfProcessors { get; set; }

        public int MinimumNumberOfUsers { get; set; }

        public bool MinimumNumberOfUsersMultipliedByProcessors { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Reads the nullable with null as 0 and writes straight into it. For example, assigning 4
        /// stores 4, after which IsNumberOfAllowedProcessorsPerHostNull reads false, while a null
        /// reads back here as 0.
        /// </summary>
        public int NumberOfAllowedProcessorsPerHost
        {
            get { return NumberOfAllowedProcessorsPerHostNullable.GetValueOrDefault(); }
            set { NumberOfAllowedProcessorsPerHostNullable = value; }
        }

        public int? NumberOfAllowedProcessorsPerHostNullable { get; set; }

        public int NumberOfAllowedVirtualInstalls { get; set; }

        public int NumberOfSockets { get; set; }

        /// <summary>
        /// Has no plain int counterpart, so callers see the null directly.
        /// </summary>
        public int? OracleLegacyLicenseTypeIDNullable { get; set; }

        /// <summary>
        /// Reads 0 where PublisherIDNullable is null, so a 0 here cannot tell a missing publisher
        /// from ID 0; test the nullable for that.
        /// </summary>
        public int PublisherID
        {
            get { return PublisherIDNullable.GetValueOrDefault(); }
            set { PublisherIDNullable = value; }
        }

        public int? PublisherIDNullable { get; set; }

        public string SaasManagerLicenseID { get; set; }

        /// <summary>
        /// Pairs with its nullable as PublisherID does: null reads as 0, and any assignment makes
        /// SoftwareLicenseMetricIDNullable non-null.
        /// </summary>
        public int SoftwareLicenseMetricID
        {
            get { return SoftwareLicenseMetricIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseMetricIDNullable = value; }
        }

        public int? SoftwareLicenseMetricIDNullable { get; set; }

        /// <summary>
        /// Stored only in nullable form, with no plain accessor.
        /// </summary>
        public int? SoftwareLicenseTierTypeIDNullable { get; set; }

        public DateTime UpdatedDate { get; set; }

        public string UpdatedUser { get; set; }

        public bool UseHostProcessorInformation { get; set; }

        public bool AllowMaintenanceToExpire { get; set; }

        public bool UseRightsAutoUpdated { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public bool CopyEditionAndVersion { get; set; }

        public int SoftwareLicenseDurationID { get; set; }

        public int SoftwareLicensePurchaseTypeID { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public int LicenseStatusID { get; set; }

        public string Comments { get; set; }

        public string TrueUp { get; set; }

        public int UnlimitedConsumption { get; set; }

        public string ManuallySetComplianceStatus { get; set; }

        public string SerialNumber { get; set; }

        public int SoftwareLicenseKeyTypeID { get; set; }

        public string LicenseKey { get; set; }

        /// <summary>
        /// The consumption set by the operator in place of the calculated one, or null where none is set.
        /// </summary>
        public int? AdjustedConsumption { get; set; }

        public string AutoSynchronized { get; set; }

        public int? ResourceUnitsConsumed { get; set; }

        public string TierCode { get; set; }

        public int? Processors { get; set; }

        public int? Cores { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int EndOfLifeReasonID { get; set; }

        public string EndOfLifeRecipient { get; set; }

        public int ChargeBackPeriodTypeID { get; set; }

        /// <summary>
        /// The entitlements purchased apart from purchase order lines.
        /// </summary>
        public int? NumberPurchased { get; set; }

        public int SoftwareLicenseComplianceStatusID { get; set; }

        public string BreachReason { get; set; }

        public int PeakConsumed { get; set; }

        public DateTime? LastConsumedDate { get; set; }

        public int? SoftwareLicensePointsRuleSetIDNullable { get; set; }

        /// <summary>
        /// Setting this, even to 0, leaves IsSoftwareLicensePointsRuleSetIDNull false; only
        /// assigning true to that flag or null to the nullable clears the rule set.
        /// </summary>
        public int SoftwareLicensePointsRuleSetID
        {
            get { return SoftwareLicensePointsRuleSetIDNullable.GetValueOrDefault(); }
            set { SoftwareLicensePointsRuleSetIDNullable = value; }
        }

        public bool SecondUsageWorkLaptop { get; set; }

        public bool SecondUsageAtHome { get; set; }

        public string ExemptCALs { get; set; }

        public bool LimitUserInstallation { get; set; }

        public int? NumberOfComputersAllowedPerUserLicensePoint { get; set; }

        public bool LimitDeviceInstallation { get; set; }

        public int? NumberOfApplicationInstallsAllowedPerLicensePoint { get; set; }

        public int? MinimumNumberOfLicensesPerVM { get; set; }

        public int? VirtualApplicationAccessMaximumUsagePeriod { get; set; }

        /// <summary>
        /// A nullable bool, so it holds three states: true, false, or not set.
        /// </summary>
        public bool? AllowExternalRoamingUse { get; set; }

        public bool AlwaysInstalled { get; set; }

        public decimal UserMultiplierInfrequent { get; set; }

        public decimal UserMultiplierExternal { get; set; }

        public int AdditionalBulkUsersInfrequent { get; set; }

        public int AdditionalBulkUsersExternal { get; set; }

        public int AdditionalBulkUsersRegular { get; set; }

        public string AlternateNonInventoriedUsers { get; set; }

        public int TargetOperatingSystemTypeID { get; set; }

        public int GroupAllocationTypeID { get; set; }

        public int GroupAllocationReportingTypeID { get; set; }

        public int GroupAllocationPurchaseRollupTypeID { get; set; }

        public int SAPTypeID { get; set; }

        public DateTime? MeasurementDate { get; set; }

        /// <summary>
        /// Each of the three prices stands beside its own nullable rate ID, and a price and its
        /// rate ID can be null independently.
        /// </summary>
        public decimal? PurchasePrice { get; set; }

        public int? PurchasePriceRateID { get; set; }

        public decimal? ResalePrice { get; set; }

        public int? ResalePriceRateID { get; set; }

        public decimal? ChargeBackPrice { get; set; }

        public int? ChargeBackPriceRateID { get; set; }

        /// <summary>
        /// The enterprise groups (GroupExIDs, comma-separated) to which the licence's use is restricted.
        /// </summary>
        public string ScopeGroupExIDs { get; set; }

        /// <summary>
        /// The application of the template from which the licence was created.
        /// </summary>
        public int? TemplateSoftwareTitleID { get; set; }

        /// <summary>
        /// Each of the six Inherit...FromContract flags is followed by a nullable contract ID; they
        /// are separate columns, and nothing here keeps them in step.
        /// </summary>
        public bool InheritRightsOfSecondUseFromContract { get; set; }

        public int? InheritRightsOfSecondUseFromContractID { get; set; }

        public bool InheritRightsOfMultipleUseFromContract { get; set; }

        public int? InheritRightsOfMultipleUseFromContractID { get; set; }

        public bool InheritLicensingOnVMHostsFromContract { get; set; }

        public int? InheritLicensingOnVMHostsFromContractID { get; set; }

        public bool InheritLicenseConsumptionFromContract { get; set; }

        public int? InheritLicenseConsumptionFromContractID { get; set; }

        public bool InheritLicenseMobilityFromContract { get; set; }

        public int? InheritLicenseMobilityFromContractID { get; set; }

        public bool InheritProcessorLimitsFromContract { get; set; }

        public int? InheritProcessorLimitsFromContractID { get; set; }
    }
}
