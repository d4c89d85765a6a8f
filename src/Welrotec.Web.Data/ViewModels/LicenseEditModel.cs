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

        public ListChanges<int, ApplicationListModel> Applications { get; set; }

        public ListChanges<string, ContractPaymentTreeListModel> Contracts { get; set; }

        public ListChanges<int, DocumentModel> DocumentChanges { get; set; }

        public ListChanges<int, OracleUserConsumptionEditModel> OracleUserConsumption { get; set; }

        public ListChanges<string, LicensePurchaseEditModel> Purchases { get; set; }

        public ListChanges<string, LicenseEnterpriseAssignmentEditModel> RelatedGroups { get; set; }

        public ListChanges<string> Restrictions { get; set; }

        public int? AdditionalExternalUsers { get; set; }

        public int? AdditionalInfrequentUsers { get; set; }

        public int? AdditionalNormalUsers { get; set; }

        public string AlternateNonInventoriedUsers { get; set; }

        public CurrencyModel Amount { get; set; } = new CurrencyModel();

        public bool ApplyUserLimitPerCore { get; set; }

        public string AutoSynchronized { get; set; }

        public LicenseEditModel_CALConsumptionDevice CALConsumptionDevice { get; set; } = new LicenseEditModel_CALConsumptionDevice();

        public LicenseEditModel_CALConsumptionUser CALConsumptionUser { get; set; } = new LicenseEditModel_CALConsumptionUser();

        public string CategoryGroupExID { get; set; }

        public string CategoryPath { get; set; }

        public LicenseEditModel_Compliance Compliance { get; set; } = new LicenseEditModel_Compliance();

        public LicenseEditModel_ComputerConsumption ComputerConsumption { get; set; } = new LicenseEditModel_ComputerConsumption();

        public PvuConsumptionBySourceModel ConsumptionBySource { get; set; }

        public LicenseEditModel_UseRights ContractUseRights { get; set; }

        public bool CopyVersionEdition { get; set; }

        public int CoresLimit { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public StringWithKey<int> Duration { get; set; }

        public string Edition { get; set; }

        public LicenseEditModel_EnterpriseConsumption EnterpriseConsumption { get; set; } = new LicenseEditModel_EnterpriseConsumption();

        public DateTime? ExpiryDate { get; set; }

        public decimal? ExternalUser { get; set; }

        public int Frequency { get; set; }

        public int[] Ids { get; set; }

        public decimal? InfrequentUser { get; set; }

        public LicenseEditModel_InstanceConsumption InstanceConsumption { get; set; } = new LicenseEditModel_InstanceConsumption();

        public bool IsDeviceLicenseAllowVirtualApplications { get; set; }

        public bool IsMultiEdit { get; set; }

        public bool IsPvuModeEnabled { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsUserLicenseAllowVirtualApplications { get; set; }

        public bool IsUserLicenseType { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }

        public StringWithKey<int> LegacyType { get; set; }

        public string LicenseKey { get; set; }

        public int LicenseType { get; set; }

        /// <summary>
        /// The licence types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedLicenseTypeIDsForCPW { get; set; }

        public int LicenseTypeID { get; set; }

        public StringWithKey<int> LifeCycle { get; set; }

        public string ManuallySetComplianceStatus { get; set; }

        public int MaximumSockets { get; set; }

        public DateTime? MeasurementDate { get; set; }

        public int MinimumProcessors { get; set; }

        public int MinimumUsers { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public List<NotificationModel> Notifications { get; set; } = new List<NotificationModel>();

        public LicenseEditModel_Ownership Ownership { get; set; } = new LicenseEditModel_Ownership();

        public string PointsRuleSet { get; set; }

        public int? PointsRuleSetID { get; set; }

        public int ProcessorsLimit { get; set; }

        public string Publisher { get; set; }

        public int? PublisherID { get; set; }

        public CurrencyModel PurchasePrice { get; set; } = new CurrencyModel();

        public StringWithKey<int> PurchasedAs { get; set; }

        public string Recipient { get; set; }

        public CurrencyModel ResalePrice { get; set; } = new CurrencyModel();

        public int? ResourcesConsumed { get; set; }

        public StringWithKey<int> Restrict_OS { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int RetirementReason { get; set; }

        public int RuleType { get; set; }

        public int RuleTypeID { get; set; }

        public string SAPType { get; set; }

        public string SaasManagerLicenseURL { get; set; }

        public string SerialNumber { get; set; }

        public bool ShowAllowMaintenanceToExpire { get; set; }

        public bool ShowBreachReason { get; set; }

        [Key]
        public int SoftwareLicenseID { get; set; }

        public int? SoftwareLicenseMetricID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }

        public string TierCode { get; set; }

        public StringWithKey<int> TierType { get; set; }

        public LicenseEditModel_UseRights UseRights { get; set; } = new LicenseEditModel_UseRights();

        public LicenseEditModel_UserConsumption UserConsumption { get; set; } = new LicenseEditModel_UserConsumption();

        public string Version { get; set; }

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
