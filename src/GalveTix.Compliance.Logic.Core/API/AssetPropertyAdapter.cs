using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of an asset, as the core logic loads and saves them: the asset's row, the computer that is
    /// its inventory, the groups and users it belongs to, its parent asset, the value ranges of its choices and its
    /// custom property values. The asset's own properties read and write its row.
    /// </summary>
    public class AssetPropertyAdapter : PropertyAdapter
    {
        private readonly IList<AssetTypeProperty> m_CustomProperties;
        private readonly IList<AssetPropertyValue> m_CustomPropertyValues;

        public AssetPropertyAdapter(Asset asset, ComputerPropertyAdapter computerProperties, IList<AssetTypeProperty> customProperties, IList<AssetPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.Asset)
        {
            Asset = asset;
            ComputerProperties = computerProperties;
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            SubTypeID = asset.AssetTypeID;
            WrittenOffValue = new CurrencyValue(asset.WrittenOffValue, asset.WrittenOffValueCurrencyRateID);
            DepreciationCurrentValue = new CurrencyValue(asset.DepreciationCurrentValue, asset.DepreciationCurrentValueCurrencyRateID);
            DepreciationResidualValue = new CurrencyValue(asset.DepreciationResidualValue, asset.DepreciationResidualValueCurrencyRateID);
            ChargeBackPrice = new CurrencyValue(asset.ChargeBackPrice, asset.ChargeBackPriceCurrencyRateID);
            LeasePrice = new CurrencyValue(asset.LeasePrice, asset.LeasePriceCurrencyRateID);
            LeaseBuyoutCost = new CurrencyValue(asset.LeaseBuyoutCost, asset.LeaseBuyoutCostCurrencyRateID);
            LeasePeriodicPayment = new CurrencyValue(asset.LeasePeriodicPayment, asset.LeasePeriodicPaymentCurrencyRateID);
            ResalePrice = new CurrencyValue(asset.ResalePrice, asset.ResalePriceCurrencyRateID);
            AssetType = new AssetType(asset.AssetTypeID);
            ParentAsset = new AssetInfo();
            Location = new GroupEx(0);
            Department = new GroupEx(0);
            CostCenter = new GroupEx(0);
            Category = new GroupEx(0);
            AssignedUser = new UserInfo();
            AssetPropertyValueCollection = new AssetPropertyValueCollection();
            ModifiedChildPropertyAdapters = new List<object>();
            ModifiedProperties = new string[0];
            AccessAllowed = PropertyAdapterAccess.ReadWrite;
        }

        /// <summary>
        /// The asset's row.
        /// </summary>
        public Asset Asset { get; private set; }

        /// <summary>
        /// The properties of the computer that is the asset's inventory (those of no computer, with ID 0, where it has none).
        /// </summary>
        public ComputerPropertyAdapter ComputerProperties { get; set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        /// <summary>
        /// The names of the properties that the edit changed.
        /// </summary>
        public string[] ModifiedProperties { get; set; }

        /// <summary>
        /// The adapters of related rows (documents) that a save writes with the asset.
        /// </summary>
        public IList<object> ModifiedChildPropertyAdapters { get; private set; }

        public AssetType AssetType { get; set; }

        public AssetInfo ParentAsset { get; set; }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Category { get; set; }

        public UserInfo AssignedUser { get; set; }

        public UserInfo CalculatedUser
        {
            get { return ComputerProperties.CalculatedUser; }
        }

        public UserInfo LastLoggedOnUser
        {
            get { return ComputerProperties.LastLoggedOnUser; }
        }

        /// <summary>
        /// The ID of the computer that is the asset's inventory; 0 where it has none.
        /// </summary>
        public int ComplianceComputerID { get; set; }

        public string ComputerName
        {
            get { return HasComputer ? ComputerProperties.ComputerName : null; }
        }

        /// <summary>
        /// The display name of the chassis type that the inventory found.
        /// </summary>
        public string ChassisType
        {
            get { return HasComputer && ComputerProperties.ChassisType != null ? ComputerProperties.ChassisType.DisplayName : null; }
        }

        /// <summary>
        /// The acquisition mode of the asset, from its value range.
        /// </summary>
        public NameIDInfoI18N AcquisitionMode
        {
            get { return AcquisitionModeList.FirstOrDefault(i => i.ID == AcquisitionModeID) ?? new NameIDInfoI18N { ID = AcquisitionModeID }; }
        }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public AssetPropertyValueCollection AssetPropertyValueCollection { get; set; }

        public int AssetID
        {
            get { return Asset.AssetID; }
            set { Asset.AssetID = value; }
        }

        /// <summary>
        /// The asset's type, its subtype: the custom properties are those of the type.
        /// </summary>
        public int AssetTypeID
        {
            get { return Asset.AssetTypeID; }
            set { Asset.AssetTypeID = value; SubTypeID = value; }
        }

        public string AssetTag
        {
            get { return Asset.AssetTag; }
            set { Asset.AssetTag = value; }
        }

        public string SerialNumber
        {
            get { return Asset.SerialNumber; }
            set { Asset.SerialNumber = value; }
        }

        public string Manufacturer
        {
            get { return Asset.Manufacturer; }
            set { Asset.Manufacturer = value; }
        }

        public string ModelNo
        {
            get { return Asset.ModelNo; }
            set { Asset.ModelNo = value; }
        }

        public string ManufacturerPartNo
        {
            get { return Asset.ManufacturerPartNo; }
            set { Asset.ManufacturerPartNo = value; }
        }

        public string Comments
        {
            get { return Asset.Comments; }
            set { Asset.Comments = value; }
        }

        public string ShortDescription
        {
            get { return Asset.ShortDescription; }
            set { Asset.ShortDescription = value; }
        }

        public int AssetStatusID
        {
            get { return Asset.AssetStatusID; }
            set { Asset.AssetStatusID = value; }
        }

        public int ParentAssetID
        {
            get { return Asset.ParentAssetID; }
            set { Asset.ParentAssetID = value; }
        }

        public DateTime? InventoryDate
        {
            get { return Asset.InventoryDate; }
            set { Asset.InventoryDate = value; }
        }

        public string InventoryAgent
        {
            get { return Asset.InventoryAgent; }
            set { Asset.InventoryAgent = value; }
        }

        public DateTime? InventoryDateManual
        {
            get { return Asset.InventoryDateManual; }
            set { Asset.InventoryDateManual = value; }
        }

        public string InventoryAgentManual
        {
            get { return Asset.InventoryAgentManual; }
            set { Asset.InventoryAgentManual = value; }
        }

        public DateTime? InstallationDate
        {
            get { return Asset.InstallationDate; }
            set { Asset.InstallationDate = value; }
        }

        public int AcquisitionModeID
        {
            get { return Asset.AcquisitionModeID; }
            set { Asset.AcquisitionModeID = value; }
        }

        public DateTime? DeliveryDate
        {
            get { return Asset.DeliveryDate; }
            set { Asset.DeliveryDate = value; }
        }

        public int AssetWarrantyTypeID
        {
            get { return Asset.AssetWarrantyTypeID; }
            set { Asset.AssetWarrantyTypeID = value; }
        }

        public DateTime? WarrantyExpirationDate
        {
            get { return Asset.WarrantyExpirationDate; }
            set { Asset.WarrantyExpirationDate = value; }
        }

        public int? DepreciationPeriod
        {
            get { return Asset.DepreciationPeriod; }
            set { Asset.DepreciationPeriod = value; }
        }

        public decimal? DepreciationRate
        {
            get { return Asset.DepreciationRate; }
            set { Asset.DepreciationRate = value; }
        }

        public int ChargeBackPeriodID
        {
            get { return Asset.ChargeBackPeriodID; }
            set { Asset.ChargeBackPeriodID = value; }
        }

        public DateTime? LeaseStartDate
        {
            get { return Asset.LeaseStartDate; }
            set { Asset.LeaseStartDate = value; }
        }

        public DateTime? LeaseEndDate
        {
            get { return Asset.LeaseEndDate; }
            set { Asset.LeaseEndDate = value; }
        }

        public string LeaseName
        {
            get { return Asset.LeaseName; }
            set { Asset.LeaseName = value; }
        }

        public string LeaseNo
        {
            get { return Asset.LeaseNo; }
            set { Asset.LeaseNo = value; }
        }

        public int LeasePeriodTypeID
        {
            get { return Asset.LeasePeriodTypeID; }
            set { Asset.LeasePeriodTypeID = value; }
        }

        public DateTime? LeaseTerminationDate
        {
            get { return Asset.LeaseTerminationDate; }
            set { Asset.LeaseTerminationDate = value; }
        }

        public int LeaseEndReasonID
        {
            get { return Asset.LeaseEndReasonID; }
            set { Asset.LeaseEndReasonID = value; }
        }

        public int EndOfLifeReasonID
        {
            get { return Asset.EndOfLifeReasonID; }
            set { Asset.EndOfLifeReasonID = value; }
        }

        public DateTime? RetirementDate
        {
            get { return Asset.RetirementDate; }
            set { Asset.RetirementDate = value; }
        }

        public DateTime? DisposalDate
        {
            get { return Asset.DisposalDate; }
            set { Asset.DisposalDate = value; }
        }

        public string EndOfLifeRecipient
        {
            get { return Asset.EndOfLifeRecipient; }
            set { Asset.EndOfLifeRecipient = value; }
        }

        public string CreationUser
        {
            get { return Asset.CreationUser; }
            set { Asset.CreationUser = value; }
        }

        public DateTime? CreationDate
        {
            get { return Asset.CreationDate; }
            set { Asset.CreationDate = value; }
        }

        public string UpdatedUser
        {
            get { return Asset.UpdatedUser; }
            set { Asset.UpdatedUser = value; }
        }

        public DateTime? UpdatedDate
        {
            get { return Asset.UpdatedDate; }
            set { Asset.UpdatedDate = value; }
        }

        /// <summary>
        /// The linked computer's OperatingSystem, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public string OperatingSystem
        {
            get { return HasComputer ? (string)ComputerProperties.ComplianceComputer.OperatingSystem : null; }
        }

        /// <summary>
        /// The linked computer's ServicePack, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public string ServicePack
        {
            get { return HasComputer ? (string)ComputerProperties.ComplianceComputer.ServicePack : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfProcessors, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfProcessors
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfProcessors : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfCores, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfCores
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfCores : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfLogicalProcessors, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfLogicalProcessors
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfLogicalProcessors : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfSockets, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfSockets
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfSockets : null; }
        }

        /// <summary>
        /// The linked computer's ProcessorType, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public string ProcessorType
        {
            get { return HasComputer ? (string)ComputerProperties.ComplianceComputer.ProcessorType : null; }
        }

        /// <summary>
        /// The linked computer's MaxClockSpeed, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? MaxClockSpeed
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.MaxClockSpeed : null; }
        }

        /// <summary>
        /// The linked computer's TotalMemory, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public long? TotalMemory
        {
            get { return HasComputer ? (long?)ComputerProperties.ComplianceComputer.TotalMemory : null; }
        }

        /// <summary>
        /// The linked computer's TotalDiskSpace, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public long? TotalDiskSpace
        {
            get { return HasComputer ? (long?)ComputerProperties.ComplianceComputer.TotalDiskSpace : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfHardDrives, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfHardDrives
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfHardDrives : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfDisplayAdapters, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfDisplayAdapters
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfDisplayAdapters : null; }
        }

        /// <summary>
        /// The linked computer's NumberOfNetworkCards, as its inventory found it; null where the asset has no computer.
        /// </summary>
        public int? NumberOfNetworkCards
        {
            get { return HasComputer ? (int?)ComputerProperties.ComplianceComputer.NumberOfNetworkCards : null; }
        }

        public CurrencyValue WrittenOffValue { get; private set; }

        public CurrencyValue DepreciationCurrentValue { get; private set; }

        public CurrencyValue DepreciationResidualValue { get; private set; }

        public CurrencyValue ChargeBackPrice { get; private set; }

        public CurrencyValue LeasePrice { get; private set; }

        public CurrencyValue LeaseBuyoutCost { get; private set; }

        public CurrencyValue LeasePeriodicPayment { get; private set; }

        public CurrencyValue ResalePrice { get; private set; }

        public NameIDInfoI18NCollection AcquisitionModeList { get; set; }

        public NameIDInfoI18NCollection AssetWarrantyTypeList { get; set; }

        public NameIDInfoI18NCollection ChargeBackPeriodList { get; set; }

        public NameIDInfoI18NCollection EndOfLifeReasonList { get; set; }

        public NameIDInfoI18NCollection LeasePeriodTypeList { get; set; }

        public NameIDInfoI18NCollection LeaseEndReasonList { get; set; }

        private bool HasComputer
        {
            get { return ComputerProperties != null && ComputerProperties.ComplianceComputerID != 0; }
        }

        public override IDictionary<string, string> GetCustomProperties()
        {
            return OfType().Any() ? OfType().ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            AssetTypeProperty property = OfType().FirstOrDefault(p => p.PropertyName == propertyName);
            AssetPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.AssetTypePropertyID == property.AssetTypePropertyID);
            return value == null ? null : value.PropertyValue;
        }

        /// <summary>
        /// The custom properties of the asset's type.
        /// </summary>
        private IEnumerable<AssetTypeProperty> OfType()
        {
            return m_CustomProperties.Where(p => p.AssetTypeID == AssetTypeID);
        }
    }
}
