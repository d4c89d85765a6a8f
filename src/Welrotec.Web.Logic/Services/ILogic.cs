using Welrotec.Web.Logic.Services.Actions;
using Welrotec.Web.Logic.Services.Applications;
using Welrotec.Web.Logic.Services.Computers;
using Welrotec.Web.Logic.Services.Devices;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.IMSettings;
using Welrotec.Web.Logic.Services.Licenses;
using Welrotec.Web.Logic.Services.Management;
using Welrotec.Web.Logic.Services.ProductActivationService;
using Welrotec.Web.Logic.Services.Purchases;
using Welrotec.Web.Logic.Services.Restrictions;
using Welrotec.Web.Logic.Services.Roles;
using Welrotec.Web.Logic.Services.Rules;
using Welrotec.Web.Logic.Services.Security;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Logic.Services.Targets;
using Welrotec.Web.Logic.Services.Users;
using Welrotec.Web.Logic.Services.VirtualMachines;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.Beacons;
using Welrotec.Web.Logic.Services.Sites;
using Welrotec.Web.Logic.Services.EULA;
using Welrotec.Web.Logic.Services.DataInputs;
using Welrotec.Web.Logic.Services.Vendors;
using Welrotec.Web.Logic.Services.Assets;
using Welrotec.Web.Logic.Services.Warnings;
using Welrotec.Web.Logic.Services.SystemHealth;
using Welrotec.Web.Logic.Services.Currencies;
using Welrotec.Web.Logic.Services.Contracts;
using Welrotec.Web.Logic.Services.PaymentSchedules;
using Welrotec.Web.Logic.Services.OracleLmsAuditEvidence;
using Welrotec.Web.Logic.Services.SystemOptions;
using Welrotec.Web.Logic.Services.Clusters;
using Welrotec.Web.Logic.Services.Reports;
using Welrotec.Web.Logic.Services.OracleInstance;
using Welrotec.Web.Logic.Services.CustomProperties;
using Welrotec.Web.Logic.Services.FileEvidence;
using Welrotec.Web.Logic.Services.InstallerEvidence;
using Welrotec.Web.Logic.Services.AccessEvidence;
using Welrotec.Web.Logic.Services.CALUsageInventory;
using Welrotec.Web.Logic.Services.Documents;
using Welrotec.Web.Logic.Services.WMIEvidence;
using Welrotec.Web.Logic.Services.FNMEA;
using Welrotec.Web.Logic.Services.IMSoftwareUsage;
using Welrotec.Web.Logic.Services.TaskExecutionStatus;
using Welrotec.Web.Logic.Services.InventoryAgentStatus;
using Welrotec.Web.Logic.Services.Containers;
using Welrotec.Web.Logic.Services.Models;
using Welrotec.Web.Logic.Services.SAP;

namespace Welrotec.Web.Logic.Services
{
	public interface ILogic
	{
		/// <summary>
		/// Alerts returns IAlertsService, which exposes only two list queries.
		/// </summary>
		IAlertsService Alerts { get; }

		IApplicationsService Applications { get; }

		ILicensesService Licenses { get; }

		IPointsRulesService PointsRules { get; }

	    IComputersService Computers { get; }

        IUsersService Users { get; }

		IPurchasesService Purchases { get; }

		IRolesService Roles { get; }

        IAccountsService Accounts { get; }

		ITargetsService Targets { get; }

        IActionsService Actions { get; }

        IRulesService Rules { get; }

        IDataInputsService DataInputs { get; }

        /// <summary>
        /// DataImport returns IDataImportService, whose one-off inventory methods each take a Guid.
        /// </summary>
        IDataImportService DataImport { get; }

        ISecurityService Security { get; }

        IVirtualMachinesService VirtualMachines { get; }
	    /// <summary>
	    /// VmProperties is exposed separately from VirtualMachines and has its own service type.
	    /// </summary>
	    IVmPropertiesService VmProperties { get; }

        IEnterpriseGroupsService EnterpriseGroups { get; }

        ISitesService Sites { get; }

        IRestrictionsService Restrictions { get; }

        IBeaconService Beacon { get; }

        IIMSettingsService IMSettings { get; }

        IDevicesService Devices { get; }

        ISystemSettingsService SystemSettings { get; }

        /// <summary>
        /// ManagementDashboard returns IManagementService; the property name does not follow the
        /// type name, so search by type when tracing usage.
        /// </summary>
        IManagementService ManagementDashboard { get; }

        IProductActivationService ProductActivation { get; }

        IEULAService EULA { get; }

        IVendorService Vendors { get; }

        /// <summary>
        /// Assets returns IAssetService, whose link and unlink methods come in a bool single form
        /// and an int batch form.
        /// </summary>
        IAssetService Assets { get; }

        IWarningsService Warnings { get; }

        ISystemHealthService SystemHealth { get; }

        ICurrencyService Currencies { get; }

        /// <summary>
        /// Contract is singular while its type is IContractService; likewise Cluster returns
        /// IClustersService and Beacon returns IBeaconService.
        /// </summary>
        IContractService Contract { get; }

        IPaymentSchedulesService PaymentSchedules { get; }

        IOracleLmsAuditEvidenceService OracleLmsAuditEvidence { get; }

        ISystemOptionsService SystemOptions { get; }

        IClustersService Cluster { get; }

        IReportsService Reports { get; }

        IOracleInstanceService OracleInstance { get; }

        ICustomPropertiesService CustomProperties { get; }

        IFileEvidenceService FileEvidence { get; }

        IInstallerEvidenceService InstallerEvidence { get; }

        /// <summary>
        /// AccessEvidence returns IAccessEvidenceService, whose unassign, recover and ignore
        /// commands take arrays of evidence ids.
        /// </summary>
        IAccessEvidenceService AccessEvidence { get; }

        ICALUsageInventoryService CALUsageInventory { get; }

        IDocumentsService Documents { get; }

        /// <summary>
        /// ActivityLog returns IActivityLogService, whose history age is read and written as a
        /// number of days.
        /// </summary>
        IActivityLogService ActivityLog { get; }

        IInstallmentsService Installments { get; }

        IWMIEvidenceService WMIEvidence { get; }

        IFNMEAService FNMEA { get; }

        IIMSoftwareUsageService IMSoftwareUsage { get; }

        ITaskExecutionStatusService TaskExecutionStatus { get; }

        IInventoryAgentStatusService InventoryAgentStatus { get; }
        IContainersService Containers { get; }

        IModelsService Models { get; }
		ISAPService SAP { get; }
    }
}
