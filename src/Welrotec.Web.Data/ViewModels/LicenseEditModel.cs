using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseEditModel : EditModelBase
    {
        public LicenseEditModel()
        {
            Applications = new ListChanges<int, ApplicationListModel>();
            Contracts = new ListChanges<string, ContractPaymentTreeListModel>();
            DocumentChanges = new ListChanges<int, DocumentModel>();
            OracleUserConsumption = new ListChanges<int, OracleUserConsumptionEditModel>();
            Purchases = new ListChanges<string, LicensePurchaseEditModel>();
            RelatedGroups = new ListChanges<string, LicenseEnterpriseAssignmentEditModel>();
            Restrictions = new ListChanges<string>();
        }

        /// <summary>
        /// A model for editing the licences with the keys together.
        /// </summary>
        public LicenseEditModel(int[] keys)
            : this()
        {
            Ids = keys;
            IsMultiEdit = keys.Length > 1;
        }

        public int[] Ids { get; set; }

        public bool IsMultiEdit { get; set; }

        public bool IsPvuModeEnabled { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsUserLicenseType { get; set; }

        /// <summary>
        /// The licence types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedLicenseTypeIDsForCPW { get; set; }

        public List<NotificationModel> Notifications { get; set; } = new List<NotificationModel>();

        [Key]
        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public int? PublisherID { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public int LicenseType { get; set; }

        public int LicenseTypeID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }

        public StringWithKey<int> LegacyType { get; set; }

        public string SerialNumber { get; set; }

        public string LicenseKey { get; set; }

        public StringWithKey<int> Duration { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public StringWithKey<int> LifeCycle { get; set; }

        public string Recipient { get; set; }

        public string Notes { get; set; }

        public string PointsRuleSet { get; set; }

        public int? PointsRuleSetID { get; set; }

        public string TierCode { get; set; }

        public StringWithKey<int> TierType { get; set; }

        public string SAPType { get; set; }

        public string SaasManagerLicenseURL { get; set; }

        public StringWithKey<int> Restrict_OS { get; set; }

        public string CategoryPath { get; set; }

        public string CategoryGroupExID { get; set; }

        public string AutoSynchronized { get; set; }

        /// <summary>
        /// The tab "Compliance" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Compliance")]
        public LayoutTab ComplianceTab { get; set; }

        public LicenseEditModel_Compliance Compliance { get; set; } = new LicenseEditModel_Compliance();

        public string ManuallySetComplianceStatus { get; set; }

        public DateTime? MeasurementDate { get; set; }

        public int? ResourcesConsumed { get; set; }

        public bool ShowBreachReason { get; set; }

        public int RuleType { get; set; }

        public int RuleTypeID { get; set; }

        public int? SoftwareLicenseMetricID { get; set; }

        public LicenseEditModel_ComputerConsumption ComputerConsumption { get; set; } = new LicenseEditModel_ComputerConsumption();

        public LicenseEditModel_UserConsumption UserConsumption { get; set; } = new LicenseEditModel_UserConsumption();

        public LicenseEditModel_CALConsumptionDevice CALConsumptionDevice { get; set; } = new LicenseEditModel_CALConsumptionDevice();

        public LicenseEditModel_CALConsumptionUser CALConsumptionUser { get; set; } = new LicenseEditModel_CALConsumptionUser();

        public LicenseEditModel_InstanceConsumption InstanceConsumption { get; set; } = new LicenseEditModel_InstanceConsumption();

        public LicenseEditModel_EnterpriseConsumption EnterpriseConsumption { get; set; } = new LicenseEditModel_EnterpriseConsumption();

        public PvuConsumptionBySourceModel ConsumptionBySource { get; set; }

        public ListChanges<int, OracleUserConsumptionEditModel> OracleUserConsumption { get; set; }

        public int? AdditionalExternalUsers { get; set; }

        public int? AdditionalInfrequentUsers { get; set; }

        public int? AdditionalNormalUsers { get; set; }

        public string AlternateNonInventoriedUsers { get; set; }

        public decimal? ExternalUser { get; set; }

        public decimal? InfrequentUser { get; set; }

        public int CoresLimit { get; set; }

        public int ProcessorsLimit { get; set; }

        public int MaximumSockets { get; set; }

        public int MinimumProcessors { get; set; }

        public int MinimumUsers { get; set; }

        public bool ApplyUserLimitPerCore { get; set; }

        /// <summary>
        /// The tab "Use rights" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Use rights")]
        public LayoutTab UseRightsTab { get; set; }

        public LicenseEditModel_UseRights UseRights { get; set; } = new LicenseEditModel_UseRights();

        public LicenseEditModel_UseRights ContractUseRights { get; set; }

        public ListChanges<string> Restrictions { get; set; }

        public bool IsDeviceLicenseAllowVirtualApplications { get; set; }

        public bool IsUserLicenseAllowVirtualApplications { get; set; }

        public bool ShowAllowMaintenanceToExpire { get; set; }

        /// <summary>
        /// The tab "Applications" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Applications")]
        public LayoutTab ApplicationsTab { get; set; }

        public ListChanges<int, ApplicationListModel> Applications { get; set; }

        public bool CopyVersionEdition { get; set; }

        /// <summary>
        /// The tab "Purchases" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Purchases")]
        public LayoutTab PurchasesTab { get; set; }

        public ListChanges<string, LicensePurchaseEditModel> Purchases { get; set; }

        public StringWithKey<int> PurchasedAs { get; set; }

        public CurrencyModel PurchasePrice { get; set; } = new CurrencyModel();

        public CurrencyModel Amount { get; set; } = new CurrencyModel();

        public CurrencyModel ResalePrice { get; set; } = new CurrencyModel();

        public int Frequency { get; set; }

        /// <summary>
        /// The tab "Contracts" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Contracts")]
        public LayoutTab ContractsTab { get; set; }

        public ListChanges<string, ContractPaymentTreeListModel> Contracts { get; set; }

        /// <summary>
        /// The tab "Ownership" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Ownership")]
        public LayoutTab OwnershipTab { get; set; }

        public LicenseEditModel_Ownership Ownership { get; set; } = new LicenseEditModel_Ownership();

        public ListChanges<string, LicenseEnterpriseAssignmentEditModel> RelatedGroups { get; set; }

        /// <summary>
        /// The tab "Documents" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Documents")]
        public LayoutTab Documents { get; set; }

        public ListChanges<int, DocumentModel> DocumentChanges { get; set; }

        /// <summary>
        /// The tab "History" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "History")]
        public LayoutTab History { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int RetirementReason { get; set; }

        /// <summary>
        /// Whether the licence's edit page shows the section that the tag names: "UserConsumption" for
        /// licences of user types, "DeviceConsumption" for the others.
        /// </summary>
        public bool HasTag(string tag)
        {
            switch (tag)
            {
                case "UserConsumption":
                    return ShowUserLicenseDetailReport();
                case "DeviceConsumption":
                    return ShowDeviceLicenseReport();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether the licence counts users, so that its page reports consumption by user.
        /// </summary>
        public bool ShowUserLicenseDetailReport()
        {
            return IsUserLicenseType;
        }

        /// <summary>
        /// Whether the licence counts devices, so that its page reports consumption by device.
        /// </summary>
        public bool ShowDeviceLicenseReport()
        {
            return !IsUserLicenseType;
        }
    }
}
