/*
 * Holds a contract's editable values for the core logic: the contract's row, its plain fields and
 * use-right flags, and the custom property definitions and values passed at construction. It tells
 * the base class that it is an adapter of type Contract. A custom property is looked up by its
 * name among the definitions, and that definition's ID then picks the value, so the two lists are
 * joined only by ContractPropertyID. The value collection and the list of changed child adapters
 * start empty, for callers to fill before a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a contract, with its use rights, its custom properties and the changes of its related objects.
    /// </summary>
    public class ContractPropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// Kept by reference as passed, with no null check; a null list here makes
        /// GetCustomProperties and GetPropertyValue throw instead of returning null.
        /// </summary>
        private readonly IList<ContractProperty> m_CustomProperties;
        /// <summary>
        /// Searched only after a matching definition is found, by its ContractPropertyID.
        /// </summary>
        private readonly IList<ContractPropertyValue> m_CustomPropertyValues;

        public ContractPropertyAdapter(IList<ContractProperty> customProperties, IList<ContractPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.Contract)
        {
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            ContractPropertyValueCollection = new ContractPropertyValueCollection();
            // Created only here; its setter is private, so callers add adapters to this list
            // rather than replace it.
            ModifiedChildPropertyAdapters = new List<PropertyAdapter>();
        }

        /// <summary>
        /// The contract's row; a save writes the columns that the strategy sets on it.
        /// </summary>
        public Contract Contract { get; set; }

        public int ContractID { get; set; }

        public bool IsNew { get; set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        public int ContractTypeID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public string Comments { get; set; }

        public NameIDInfoI18N ContractStatus { get; set; }

        public NameIDInfoI18NCollection ContractStatusList { get; set; }

        public PurchaseProgram PurchaseProgram { get; set; }

        public NameIDInfoI18NCollection PurchaseProgramNameIDList { get; set; }

        public int? InitialPlatformQuantity { get; set; }

        public NameIDInfoI18N MSSelectSystemLevel { get; set; }

        public NameIDInfoI18N MSSelectServerLevel { get; set; }

        public NameIDInfoI18N MSSelectApplicationLevel { get; set; }

        public Vendor Vendor { get; set; }

        public int? MasterContractID { get; set; }

        public Contract MasterContract { get; set; }

        public int? PreviousContractID { get; set; }

        public Contract PreviousContract { get; set; }

        /// <summary>
        /// The name of the contract that names this one as its previous contract, if any.
        /// </summary>
        public string ReplacementContractName { get; set; }

        public bool NeverExpires { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? RenewalDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? PreExpiryDate { get; set; }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Category { get; set; }

        public bool LicenseUpgradeEnabled { get; set; }

        public bool LicenseUpgradeToVersion { get; set; }

        public bool LicenseUpgradeUntilContractExpiry { get; set; }

        public bool LicenseDowngradeEnabled { get; set; }

        public bool LicenseDowngradeToEdition { get; set; }

        public bool LicenseDowngradeToVersion { get; set; }

        public bool GrantSecondUseToLicense { get; set; }

        public bool SecondUsageWorkLaptop { get; set; }

        public bool? SecondUsageAtHome { get; set; }

        public bool GrantLimitPointsToLicense { get; set; }

        public CheckboxNumeric LimitUserDevices { get; set; }

        public CheckboxNumeric LimitDeviceInstallation { get; set; }

        public bool GrantVirtualInstallsToLicense { get; set; }

        public bool UseHostProcessorInformation { get; set; }

        public bool CoverInstallsOnVirtualMachines { get; set; }

        public CheckboxNumeric LimitVirtualizationInstallation { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        public int? NumberOfAllowedVirtualInstalls { get; set; }

        public bool LimitVirtualInstallsIncludesHost { get; set; }

        public bool LicenseMobilityEnabled { get; set; }

        public bool LicenseConsumptionEnabled { get; set; }

        public bool ProcessorLimitsEnabled { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public ContractPropertyValueCollection ContractPropertyValueCollection { get; set; }

        /// <summary>
        /// The related objects whose changes a save writes.
        /// </summary>
        public List<PropertyAdapter> ModifiedChildPropertyAdapters { get; private set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            // Each key maps to itself, the property name. An empty definition list gives null
            // rather than an empty dictionary, and two definitions with the same name make
            // ToDictionary throw.
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // Names compare exactly, case included, and the first definition with the name is
            // used.
            ContractProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            // Example: if the definition named Region has ContractPropertyID 7, the first value
            // whose ContractPropertyID is 7 is picked. With no matching definition, the value list
            // is not searched at all.
            ContractPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.ContractPropertyID == property.ContractPropertyID);
            // Null is returned both for an unknown name and for a defined property that has no
            // stored value.
            return value == null ? null : value.PropertyValue;
        }
    }
}
