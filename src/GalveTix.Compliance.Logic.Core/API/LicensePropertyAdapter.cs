/*
 * Holds one licence's values as plain settable properties, for other core code to fill when
 * loading and to read when saving. Neither constructor reads any stored data. They set each
 * object-valued property to a fresh empty object, so readers get an empty value rather than a null
 * one until a loader replaces it. The two overrides answer custom-property questions only from the
 * two lists given to the constructor. They go from a property name to its type-property ID and
 * from that ID to a stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of one licence, as the core logic loads and saves them: its own values, its use rights,
    /// the consumption figures calculated from its allocations and purchases, and its custom properties.
    /// </summary>
    public class LicensePropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// Definitions of the custom properties for the licence's type. GetCustomProperties and
        /// GetPropertyValue search this list, and it is fixed for the adapter's lifetime.
        /// </summary>
        private readonly IList<SoftwareLicenseTypeProperty> m_CustomProperties;
        /// <summary>
        /// Stored custom values, matched to definitions by SoftwareLicenseTypePropertyID rather
        /// than by name; a definition with no entry here reads as null.
        /// </summary>
        private readonly IList<SoftwareLicensePropertyValue> m_CustomPropertyValues;

        /// <summary>
        /// Builds an adapter with no custom properties: with both lists empty, GetCustomProperties
        /// returns null and GetPropertyValue returns null for every name.
        /// </summary>
        public LicensePropertyAdapter()
            : this(new List<SoftwareLicenseTypeProperty>(), new List<SoftwareLicensePropertyValue>())
        {
        }

        /// <summary>
        /// The lists are kept as given, not copied, so later changes to them show in both lookups;
        /// a null list would make either lookup throw when called.
        /// </summary>
        public LicensePropertyAdapter(IList<SoftwareLicenseTypeProperty> customProperties, IList<SoftwareLicensePropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.License)
        {
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            // The licence row starts as a new empty SoftwareLicense. Values edited directly on it
            // are lost if a loader later assigns a different row.
            License = new SoftwareLicense();
            UseRight = new SoftwareLicenseUseRight();
            UseRightIBM = new SoftwareLicenseUseRightIBM();
            SoftwareLicenseType = new SoftwareLicenseType();
            SoftwareLicenseMetric = new SoftwareLicenseMetricInfo();
            SoftwareLicensePropertyValueCollection = new SoftwareLicensePropertyValueCollection();
            LicensedProductsList = new SoftwareLicenseProductCollection();
            // Starts empty; each related adapter whose changes a save should write is added to it.
            ModifiedChildPropertyAdapters = new List<PropertyAdapter>();
            // The four enterprise groups start as GroupEx objects built with -1;
            // PurchaseOrderDetailPropertyAdapter starts its groups with 0 instead.
            Location = new GroupEx(-1);
            Department = new GroupEx(-1);
            CostCenter = new GroupEx(-1);
            Category = new GroupEx(-1);
            Manager = new UserInfo();
            PurchasePrice = new CurrencyValue();
            ResalePrice = new CurrencyValue();
            ChargeBackPrice = new CurrencyValue();
            LimitUserInstallation = new CheckboxNumeric();
            LimitDeviceInstallation = new CheckboxNumeric();
            LimitVirtualizationInstallation = new CheckboxNumeric();
            // Each of the six inherit settings gets its own InheritFromContract instance, so
            // changing one never changes another.
            InheritRightsOfSecondUseFromContract = new InheritFromContract();
            InheritRightsOfMultipleUseFromContract = new InheritFromContract();
            InheritLicensingOnVMHostsFromContract = new InheritFromContract();
            InheritLicenseConsumptionFromContract = new InheritFromContract();
            InheritLicenseMobilityFromContract = new InheritFromContract();
            InheritProcessorLimitsFromContract = new InheritFromContract();
        }

        /// <summary>
        /// What the signed-in operator may do with the licence.
        /// </summary>
        public PropertyAdapterAccess AccessAllowed { get; set; }

        /// <summary>
        /// Set only by callers and false by default; unlike OperatorPropertyAdapter, nothing here
        /// derives it from an ID of 0.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Whether the adapter stands for several licences edited at once (it holds the first one's values).
        /// </summary>
        public bool IsMultiEdit { get; set; }

        /// <summary>
        /// The licence row; its values that have no property of their own here are edited on it directly.
        /// </summary>
        public SoftwareLicense License { get; set; }

        /// <summary>
        /// A value of its own, not read from License, so nothing in this class keeps the two in
        /// step.
        /// </summary>
        public int LicenseID { get; set; }

        /// <summary>
        /// Likewise kept apart from SoftwareLicenseType; a caller that changes one must set the
        /// other.
        /// </summary>
        public int LicenseTypeID { get; set; }

        public SoftwareLicenseType SoftwareLicenseType { get; set; }

        public string LicenseName { get; set; }

        public string LicenseVersion { get; set; }

        public string LicenseEdition { get; set; }

        public bool CopyEditionAndVersion { get; set; }

        /// <summary>
        /// Neither constructor sets it, so it stays null until assigned.
        /// </summary>
        public Vendor Publisher { get; set; }

        public int DurationID { get; set; }

        public int LicensePurchaseTypeID { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public int LicenseStatusID { get; set; }

        public string Comments { get; set; }

        public string TrueUp { get; set; }

        public int UnlimitedConsumption { get; set; }

        public string ManuallySetComplianceStatus { get; set; }

        public string SerialNumber { get; set; }

        public int LicenseKeyTypeID { get; set; }

        public string LicenseKey { get; set; }

        public string AutoSynchronized { get; set; }

        public int? ResourceUnitsConsumed { get; set; }

        public int SAPTypeID { get; set; }

        public DateTime? MeasurementDate { get; set; }

        public string TierCode { get; set; }

        public int TierTypeID { get; set; }

        public int? Processors { get; set; }

        public int? Cores { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int EndOfLifeReasonID { get; set; }

        public string EndOfLifeRecipient { get; set; }

        public int ChargeBackPeriodTypeID { get; set; }

        public CurrencyValue PurchasePrice { get; set; }

        public CurrencyValue ResalePrice { get; set; }

        public CurrencyValue ChargeBackPrice { get; set; }

        public SoftwareLicenseMetricInfo SoftwareLicenseMetric { get; set; }

        /// <summary>
        /// Not set by the constructors and null until assigned; SoftwareLicensePointsRuleSetID
        /// below is a separate value and is not read from it.
        /// </summary>
        public SoftwareLicensePointsRuleSet SoftwareLicensePointsRuleSet { get; set; }

        public int SoftwareLicensePointsRuleSetID { get; set; }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Category { get; set; }

        public UserInfo Manager { get; set; }

        /// <summary>
        /// The enterprise groups to which the licence's use is restricted, with those to remove marked; null where they are left as they are.
        /// </summary>
        public GroupExtendedCollection ScopeGroups { get; set; }

        public int TargetOperatingSystemTypeID { get; set; }

        // Consumption, calculated from the licence's allocations, purchases and group assignments.

        /// <summary>
        /// The entitlements purchased apart from purchase order lines.
        /// </summary>
        public int? LicensesPurchased { get; set; }

        public int? LicensesFromRelatedPurchaseOrderDetails { get; set; }

        public int? TotalLicenses { get; set; }

        public int? LicensesAssigned { get; set; }

        public int? LicensesUsed { get; set; }

        public int? LicensesInstalled { get; set; }

        public int? LicensesGroupAssigned { get; set; }

        public int? ActiveMaintenanceCount { get; set; }

        public int CalculatedConsumption { get; set; }

        public int AdjustedConsumption { get; set; }

        public bool OverridedConsumption { get; set; }

        public int Availablity { get; set; }

        public int RawUserCount { get; set; }

        public string RawInstallations { get; set; }

        public int PeakConsumed { get; set; }

        public DateTime? LastConsumedDate { get; set; }

        public string LastCalculatedNUPMinimum { get; set; }

        public string PURSavings { get; set; }

        public int SoftwareLicenseComplianceStatusID { get; set; }

        public string BreachReason { get; set; }

        public bool AllowMaintenanceToExpire { get; set; }

        // Use rights.

        public SoftwareLicenseUseRight UseRight { get; set; }

        public SoftwareLicenseUseRightIBM UseRightIBM { get; set; }

        public bool UseRightsAutoUpdated { get; set; }

        public string PURLComment { get; set; }

        public bool SecondUsageWorkLaptop { get; set; }

        public bool SecondUsageAtHome { get; set; }

        public string ExemptCALs { get; set; }

        public CheckboxNumeric LimitUserInstallation { get; set; }

        public CheckboxNumeric LimitDeviceInstallation { get; set; }

        public CheckboxNumeric LimitVirtualizationInstallation { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public int? MinimumNumberOfLicensesPerVM { get; set; }

        public int? VirtualApplicationAccessMaximumUsagePeriod { get; set; }

        public bool? AllowExternalRoamingUse { get; set; }

        public bool AlwaysInstalled { get; set; }

        public decimal UserMultiplierInfrequent { get; set; }

        public decimal UserMultiplierExternal { get; set; }

        public int AdditionalBulkUsersInfrequent { get; set; }

        public int AdditionalBulkUsersExternal { get; set; }

        public int AdditionalBulkUsersRegular { get; set; }

        public string AlternateNonInventoriedUsers { get; set; }

        /// <summary>
        /// The cloud service providers, those on which the licence may be used selected.
        /// </summary>
        public CloudServiceProviderCollection CloudProviders { get; set; }

        public bool SelectedCloudServiceProviders { get; set; }

        public InheritFromContract InheritRightsOfSecondUseFromContract { get; set; }

        public InheritFromContract InheritRightsOfMultipleUseFromContract { get; set; }

        public InheritFromContract InheritLicensingOnVMHostsFromContract { get; set; }

        public InheritFromContract InheritLicenseConsumptionFromContract { get; set; }

        public InheritFromContract InheritLicenseMobilityFromContract { get; set; }

        public InheritFromContract InheritProcessorLimitsFromContract { get; set; }

        // Enterprise group assignment.

        public int GroupAllocationTypeID { get; set; }

        public int GroupAllocationReportingTypeID { get; set; }

        public int GroupAllocationPurchaseRollupTypeID { get; set; }

        /// <summary>
        /// The products (applications with their use rights) that the licence covers.
        /// </summary>
        public SoftwareLicenseProductCollection LicensedProductsList { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public SoftwareLicensePropertyValueCollection SoftwareLicensePropertyValueCollection { get; set; }

        /// <summary>
        /// The changed related objects (documents, applications, group assignments) that a save of the licence writes.
        /// </summary>
        public List<PropertyAdapter> ModifiedChildPropertyAdapters { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            // Definitions whose name is null or empty are dropped, so they never appear as keys.
            var properties = m_CustomProperties.Where(p => !String.IsNullOrEmpty(p.PropertyName)).ToList();
            // Key and value are both the property name, so this adapter gives no separate display
            // name. With names "Region", "" and "Tier" the result is {Region: Region, Tier: Tier}.
            // With no named definitions it returns null rather than an empty dictionary, and two
            // definitions with the same name make ToDictionary throw.
            return properties.Any() ? properties.ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // Case-sensitive ordinal match on the name; if several definitions share the name,
            // only the first is used.
            SoftwareLicenseTypeProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            // The value is found by the definition's ID, not by name, taking the first match.
            // Without a matching definition the value search is skipped.
            SoftwareLicensePropertyValue value = property == null ? null
                : m_CustomPropertyValues.FirstOrDefault(v => v.SoftwareLicenseTypePropertyID == property.SoftwareLicenseTypePropertyID);
            // Null both when the name is unknown and when the definition has no stored value, so
            // callers cannot tell the two cases apart.
            return value == null ? null : value.PropertyValue;
        }
    }
}
