/*
 * Gives callers one object through which to reach a large set of logic services, each resolved on
 * demand from the MVC dependency resolver. The constructor rejects a null database layer, stores
 * it, and then calls CreateServices. CreateServices builds only Lazy wrappers, one per field,
 * whose factories come from ResolveService, so construction asks the container for nothing. Each
 * public property reads its wrapper's Value: the first read runs the factory and caches the
 * result, and every later read returns that cached object. Currencies and Currency share one
 * wrapper, while Cluster and Clusters each keep their own wrapper over the same interface.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Services.Actions;
using Welrotec.Web.Logic.Services.Applications;
using Welrotec.Web.Logic.Services.Computers;
using Welrotec.Web.Logic.Services.Licenses;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.Purchases;
using Welrotec.Web.Logic.Services.Roles;
using Welrotec.Web.Logic.Services.Rules;
using Welrotec.Web.Logic.Services.Targets;
using Welrotec.Web.Logic.Services.Users;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Services.VirtualMachines;
using Welrotec.Web.Logic.Services.DataInputs;
using Welrotec.Web.Logic.Services.Security;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.Beacons;
using Welrotec.Web.Logic.Services.IMSettings;
using Welrotec.Web.Logic.Services.Sites;
using Welrotec.Web.Logic.Services.Devices;
using Welrotec.Web.Logic.Services.ProductActivationService;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Logic.Services.Management;
using Welrotec.Web.Logic.Services.Vendors;
using Welrotec.Web.Logic.Services.Assets;
using Welrotec.Web.Logic.Services.EULA;
using Welrotec.Web.Logic.Services.Warnings;
using Welrotec.Web.Logic.Services.SystemHealth;
using Welrotec.Web.Logic.Services.Restrictions;
using Welrotec.Web.Logic.Services.PaymentSchedules;
using Welrotec.Web.Logic.Services.Currencies;
using Welrotec.Web.Logic.Services.Contracts;
using Welrotec.Web.Logic.Services.Clusters;
using Welrotec.Web.Logic.Services.OracleLmsAuditEvidence;
using Welrotec.Web.Logic.Services.SystemOptions;
using Welrotec.Web.Logic.Services.Reports;
using Welrotec.Web.Logic.Services.OracleInstance;
using Welrotec.Web.Logic.Services.CustomProperties;
using Welrotec.Web.Logic.Services.FileEvidence;
using Welrotec.Web.Logic.Services.InstallerEvidence;
using Welrotec.Web.Logic.Services.AccessEvidence;
using Welrotec.Web.Logic.Services.WMIEvidence;
using Welrotec.Web.Logic.Services.CALUsageInventory;
using Welrotec.Web.Logic.Services.Documents;
using Welrotec.Web.Logic.Services.FNMEA;
using Welrotec.Web.Logic.Services.InventoryAgentStatus;
using Welrotec.Web.Logic.Services.Containers;
using Welrotec.Web.Logic.Services.Models;
using Welrotec.Web.Logic.Services.IMSoftwareUsage;
using Welrotec.Web.Logic.Services.TaskExecutionStatus;
using Welrotec.Web.Logic.Services.SAP;


namespace Welrotec.Web.Logic.Services
{
    /// <summary>
    /// Single point of access to the services of type ILogic
    /// </summary>
    public class LogicImpl : ILogic, IDisposable
    {

        /// <summary>
        ///  Alerts service
        /// </summary>
        private Lazy<IAlertsService> m_AlertsService;

        /// <summary>
        /// Application service
        /// </summary>
        private Lazy<IApplicationsService> m_ApplicationsService;

        /// <summary>
        /// Licenses service
        /// </summary>
        private Lazy<ILicensesService> m_LicensesService;

        /// <summary>
        /// PointsRules service
        /// </summary>
        private Lazy<IPointsRulesService> m_PointsRulesService;

        /// <summary>
        /// Computers service
        /// </summary>
        private Lazy<IComputersService> m_ComputersService;

        /// <summary>
        /// Users service
        /// </summary>
        private Lazy<IUsersService> m_UsersService;

        /// <summary>
        /// Purchases service
        /// </summary>
        private Lazy<IPurchasesService> m_PurchasesService;

        /// <summary>
        /// Roles service
        /// </summary>
        private Lazy<IRolesService> m_RolesService;

        /// <summary>
        /// Accounts service
        /// </summary>
        private Lazy<IAccountsService> m_OperatorService;

        /// <summary>
        /// Targets service
        /// </summary>
        private Lazy<ITargetsService> m_TargetsService;

        /// <summary>
        /// Actions service
        /// </summary>
        private Lazy<IActionsService> m_ActionsService;

        /// <summary>
        /// Rules service
        /// </summary>
        private Lazy<IRulesService> m_RulesService;

        /// <summary>
        /// Data inputs service
        /// </summary>
        private Lazy<IDataInputsService> m_DataInputsService;

        /// <summary>
        /// Data import service
        /// </summary>
        private Lazy<IDataImportService> m_DataImportService;

        /// <summary>
        /// Security service
        /// </summary>
        private Lazy<ISecurityService> m_SecurityService;


        /// <summary>
        /// VirtualMachines service
        /// </summary>
        private Lazy<IVirtualMachinesService> m_VirtualMachinesService;

        /// <summary>
        /// VmPropertys service
        /// </summary>
        private Lazy<IVmPropertiesService> m_VmPropertiesService;

        /// <summary>
        /// EnterpriseGroups service
        /// </summary>
        private Lazy<IEnterpriseGroupsService> m_EnterpriseGroupsService;

        /// <summary>
        /// Restrictions Service
        /// </summary>
        private Lazy<IRestrictionsService> m_RestrictionsService;

        /// <summary>
        /// Beacon Service
        /// </summary>
        private Lazy<IBeaconService> m_BeaconService;

        /// <summary>
        /// IM Settings Service
        /// </summary>
        private Lazy<IIMSettingsService> m_IIMSettingsService;

        /// <summary>
        /// Sites service
        /// </summary>
        private Lazy<ISitesService> m_SitesService;

        /// <summary>
        /// Devices service
        /// </summary>
        private Lazy<IDevicesService> m_DevicesService;

        /// <summary>
        /// System settings service
        /// </summary>
        private Lazy<ISystemSettingsService> m_SystemSettingsService;

        /// <summary>
        /// Management Service
        /// </summary>
        private Lazy<IManagementService> m_ManagementService;

        /// <summary>
        /// Product Activation service
        /// </summary>
        private Lazy<IProductActivationService> m_ProductActivationService;

        /// <summary>
        /// EULA service
        /// </summary>
        private Lazy<IEULAService> m_EULAService;

        /// <summary>
        /// Vendor Service
        /// </summary>
        private Lazy<IVendorService> m_VendorService;

        /// <summary>
        /// Asset Service
        /// </summary>
        private Lazy<IAssetService> m_AssetServices;

        /// <summary>
        /// Warnings Service
        /// </summary>
        private Lazy<IWarningsService> m_Warnings;

        /// <summary>
        /// System Health Service
        /// </summary>
        private Lazy<ISystemHealthService> m_SystemHealthService;

        /// <summary>
        /// Contract Service
        /// </summary>
        private Lazy<IContractService> m_ContractService;

        /// <summary>
        /// Payment Schedule Service
        /// </summary>
        private Lazy<IPaymentSchedulesService> m_PaymentScheduleService;


        /// <summary>
        /// Currency Service
        /// </summary>
        private Lazy<ICurrencyService> m_CurrencyService;

        /// <summary>
        /// Cluster Service
        /// </summary>
        private Lazy<IClustersService> m_ClusterService;

        /// <summary>
        /// OracleLMSAuditEvidenceService
        /// </summary>
        private Lazy<IOracleLmsAuditEvidenceService> m_OracleLmsAuditEvidenceService;

        /// <summary>
        /// System options service
        /// </summary>
        private Lazy<ISystemOptionsService> m_SystemOptionsService;

        /// <summary>
        /// Clusters Service
        /// </summary>
        private Lazy<IClustersService> m_ClustersService;

        /// <summary>
        /// Reports Service
        /// </summary>
        private Lazy<IReportsService> m_ReportsService;

        /// <summary>
        /// Oracle Instance service
        /// </summary>
        private Lazy<IOracleInstanceService> m_OracleInstanceService;

        /// <summary>
        /// CustomProperties service
        /// </summary>
        private Lazy<ICustomPropertiesService> m_CustomPropertiesService;

        /// <summary>
        /// FileEvidence service
        /// </summary>
        private Lazy<IFileEvidenceService> m_FileEvidenceService;

        /// <summary>
        /// InstallerEvidence service
        /// </summary>
        private Lazy<IInstallerEvidenceService> m_InstallerEvidenceService;

        /// <summary>
        /// AccessEvidence service
        /// </summary>
        private Lazy<IAccessEvidenceService> m_AccessEvidenceService;

        /// <summary>
        /// CALUsageInventory Service
        /// </summary>
        private Lazy<ICALUsageInventoryService> m_CALUsageInventoryService;

        /// <summary>
        /// Documents service
        /// </summary>
        private Lazy<IDocumentsService> m_DocumentsService;

        /// <summary>
        /// LogActivity Service
        /// </summary>
        private Lazy<IActivityLogService> m_ActivityLogService;

        /// <summary>
        /// Installments Services
        /// </summary>
        private Lazy<IInstallmentsService> m_InstallmentsService;

        /// <summary>
        /// WMIEvidence service
        /// </summary>
        private Lazy<IWMIEvidenceService> m_WMIEvidenceService;

        /// <summary>
        /// FNMEA Service
        /// </summary>
        private Lazy<IFNMEAService> m_FNMEAService;

        /// <summary>
        /// IMSoftwareUsage service
        /// </summary>
        private Lazy<IIMSoftwareUsageService> m_IMSoftwareUsageService;

        /// <summary>
        /// CONTAINERS service
        /// </summary>
        private Lazy<IContainersService> m_ContainersService;
        
        /// <summary>
        /// TASK EXECUTION STATUS service
        /// </summary>
        private Lazy<ITaskExecutionStatusService> m_ITaskExecutionStatusService;

        /// <summary>
        /// MODELS service
        /// </summary>
        private Lazy<IModelsService> m_ModelsService;

        /// <summary>
        /// INVENTORY AGENT STATUS service
        /// </summary>
        private Lazy<IInventoryAgentStatusService> m_InventoryStatusAgentService;

        /// <summary>
        /// SAP INVENTORY
        /// </summary>
        private Lazy<ISAPService> m_SAPService;
        /// <summary>
        /// Initializes a new instance of the <see cref="LogicImpl"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        public LogicImpl(IComplianceDatabaseLayer databaseLayer)
        {
            // Check arguments
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);

            // Save arguments
            DatabaseLayer = databaseLayer;
                    
            // Create services
            CreateServices();
        }

        /// <summary>
        /// Reading Value here is the first point where the resolver is consulted for
        /// IAlertsService; the constructor only prepared the wrapper. The default Lazy mode lets
        /// only one thread run the factory, even when several threads race on the first read. Later
        /// reads get the same cached object without going back to the container.
        /// </summary>
        public IAlertsService Alerts {
            get { return m_AlertsService.Value; }
        }

        public IApplicationsService Applications {
            get { return m_ApplicationsService.Value; }
        }

        /// <summary>
        /// For example, reading Licenses twice calls GetService(typeof(ILicensesService)) only
        /// once, on the first read. The second read returns the cached instance, or a cached null
        /// if that first resolution produced null.
        /// </summary>
        public ILicensesService Licenses {
            get { return m_LicensesService.Value; }
        }

        public IPointsRulesService PointsRules {
            get { return m_PointsRulesService.Value; }
        }

        /// <summary>
        /// VirtualMachines and VmProperties are distinct interfaces with separate wrappers. Reading
        /// one never resolves the other.
        /// </summary>
        public IVirtualMachinesService VirtualMachines {
            get { return m_VirtualMachinesService.Value; }
        }

        public IVmPropertiesService VmProperties {
            get { return m_VmPropertiesService.Value; }
        }

        public IComputersService Computers {
            get { return m_ComputersService.Value; }
        }

        public IUsersService Users {
            get { return m_UsersService.Value; }
        }

        public IPurchasesService Purchases {
            get { return m_PurchasesService.Value; }
        }

        public IRestrictionsService Restrictions
        {
            get { return m_RestrictionsService.Value; }
        }

        public IRolesService Roles {
            get { return m_RolesService.Value; }
        }

        /// <summary>
        /// The property is named Accounts and typed IAccountsService, but it reads
        /// m_OperatorService. That field is assigned from ResolveService&lt;IAccountsService&gt;()
        /// in CreateServices, so a rename must change the field, this getter and that assignment
        /// together.
        /// </summary>
        public IAccountsService Accounts {
            get { return m_OperatorService.Value; }
        }

        public ITargetsService Targets {
            get { return m_TargetsService.Value; }
        }

        public IActionsService Actions {
            get { return m_ActionsService.Value; }
        }

        public IRulesService Rules {
            get { return m_RulesService.Value; }
        }
        
        /// <summary>
        /// DataInputs and DataImport are separate interfaces held in separate wrappers.
        /// CreateServices assigns DataImport first and DataInputs later, but since nothing is
        /// resolved there, that order has no effect.
        /// </summary>
        public IDataInputsService DataInputs {
            get { return m_DataInputsService.Value; }
        }

        public IDataImportService DataImport {
            get { return m_DataImportService.Value; }
        }

        public ISecurityService Security {
            get { return m_SecurityService.Value; }
        }

        public IEnterpriseGroupsService EnterpriseGroups {
            get { return m_EnterpriseGroupsService.Value; }
        }

        public IBeaconService Beacon {
            get { return m_BeaconService.Value; }
        }

        public IIMSettingsService IMSettings
        {
            get { return m_IIMSettingsService.Value; }
        }

        public ISitesService Sites {
            get { return m_SitesService.Value; }
        }

        public IDevicesService Devices {
            get { return m_DevicesService.Value; }
        }

        public ISystemSettingsService SystemSettings {
            get { return m_SystemSettingsService.Value; }
        }

        /// <summary>
        /// The property name ManagementDashboard differs from its interface IManagementService and
        /// its field m_ManagementService. Callers reach this service only through
        /// ManagementDashboard.
        /// </summary>
        public IManagementService ManagementDashboard
        {
            get { return m_ManagementService.Value; }
        }

        public IProductActivationService ProductActivation
        {
            get { return m_ProductActivationService.Value; }
        }

        public IVendorService Vendors
        {
            get { return m_VendorService.Value; }
        }

        /// <summary>
        /// Backed by m_AssetServices, with a plural field name for a single IAssetService wrapper.
        /// </summary>
        public IAssetService Assets
        {
            get { return m_AssetServices.Value; }
        }

        public IEULAService EULA
        {
            get { return m_EULAService.Value; }
        }

        /// <summary>
        /// Backed by the field m_Warnings, which has no Service suffix. It is assigned from
        /// ResolveService&lt;IWarningsService&gt;() in CreateServices.
        /// </summary>
        public IWarningsService Warnings
        {
            get { return m_Warnings.Value; }
        }

        public ISystemHealthService SystemHealth
        {
            get { return m_SystemHealthService.Value; }
        }

        /// <summary>
        /// Currencies and Currency both read m_CurrencyService, so they return the very same
        /// object. Whichever is read first triggers the only resolution of ICurrencyService, and
        /// the other then gets the cached instance.
        /// </summary>
        public ICurrencyService Currencies
        {
            get { return m_CurrencyService.Value; }
        }

        public IContractService Contract
        {
            get { return m_ContractService.Value; }
        }
        /// <summary>
        /// The field name m_PaymentScheduleService is singular, while the property and interface
        /// are plural. All three refer to the same wrapper.
        /// </summary>
        public IPaymentSchedulesService PaymentSchedules
        {
            get { return m_PaymentScheduleService.Value; }
        }

        /// <summary>
        /// Shares its wrapper with Currencies, so no second GetService call is ever made for
        /// ICurrencyService.
        /// </summary>
        public ICurrencyService Currency
        {
            get { return m_CurrencyService.Value; }
        }
        /// <summary>
        /// One single point to access Cluster Service
        /// </summary>
        public IClustersService Cluster
        {
            // Reads m_ClusterService, a wrapper separate from the one behind Clusters, even though
            // both hold IClustersService. Each wrapper calls the resolver once on its own, so
            // whether Cluster and Clusters return the same object depends on how the container
            // registers IClustersService.
            get { return m_ClusterService.Value; }
        }

        public IOracleLmsAuditEvidenceService OracleLmsAuditEvidence
        {
            get { return m_OracleLmsAuditEvidenceService.Value; }
        }   

        public ISystemOptionsService SystemOptions
        {
            get { return m_SystemOptionsService.Value; }
        }

        /// <summary>
        /// One single point to access Clusters Service
        /// </summary>
        public IClustersService Clusters
        {
            // Reads m_ClustersService, which CreateServices fills from its own
            // ResolveService<IClustersService>() call, apart from the one used by Cluster.
            get { return m_ClustersService.Value; }
        }

        public IReportsService Reports
        {
            get { return m_ReportsService.Value; }
        }
        
      
        public IOracleInstanceService OracleInstance
        {
            get { return m_OracleInstanceService.Value; }
        }
       
        public ICustomPropertiesService CustomProperties
        {
            get { return m_CustomPropertiesService.Value; }
        }

        public IFileEvidenceService FileEvidence
        {
            get { return m_FileEvidenceService.Value; }
        }

        public IInstallerEvidenceService InstallerEvidence
        {
            get { return m_InstallerEvidenceService.Value; }
        }

        public IAccessEvidenceService AccessEvidence
        {
            get { return m_AccessEvidenceService.Value; }
        }

        /// <summary>
        /// Like every other property, this returns whatever the factory produced on first read. A
        /// null from that first read stays cached for the life of this object.
        /// </summary>
        public ICALUsageInventoryService CALUsageInventory
        {
            get {return m_CALUsageInventoryService.Value; }
        }

        public IWMIEvidenceService WMIEvidence
        {
            get { return m_WMIEvidenceService.Value; }
        }

        public IDocumentsService Documents
        {
            get {return m_DocumentsService.Value;}
        }

        public IActivityLogService ActivityLog
        {
            get { return m_ActivityLogService.Value; }
        }

        public IInstallmentsService Installments
        {
            get { return m_InstallmentsService.Value; }
        }

        public IFNMEAService FNMEA
        {
            get { return m_FNMEAService.Value; }
        }

        public IIMSoftwareUsageService IMSoftwareUsage
        {
            get { return m_IMSoftwareUsageService.Value; }
        }
        
        public ITaskExecutionStatusService TaskExecutionStatus
        {
            get { return m_ITaskExecutionStatusService.Value; }
        }

        public IInventoryAgentStatusService InventoryAgentStatus
        {
            // The field name m_InventoryStatusAgentService orders its words differently from the
            // property InventoryAgentStatus. Both refer to the IInventoryAgentStatusService
            // wrapper.
            get { return m_InventoryStatusAgentService.Value; }
        }
        
        public IContainersService Containers
        {
            get { return m_ContainersService.Value; }
        }

        public IModelsService Models
        {
            get { return m_ModelsService.Value; }
        }

        public ISAPService SAP
        {
            // SAP is the last property; its wrapper is the last one assigned in CreateServices.
            get { return m_SAPService.Value; }
        }

        #region IDisposable Members

        /// <summary>
        /// This is an explicit interface implementation, so Dispose can be called only through an
        /// IDisposable reference. The body is empty, so this object disposes none of the services
        /// its wrappers have resolved.
        /// </summary>
        void IDisposable.Dispose()
        {

        }

        #endregion

        #region private IMPLEMENTATION 

        /// <summary>
        /// Set once in the constructor, after the null check, so it is non-null once construction
        /// finishes. The private setter keeps it fixed for the object's life, and the protected
        /// getter lets derived classes read it.
        /// </summary>
        protected IComplianceDatabaseLayer DatabaseLayer {
            get;
            private set;
        }

        /// <summary>
        /// Create the services
        /// </summary>
        private void CreateServices()
        {   
            // Every field must be assigned here, because each property dereferences its field's
            // Value. A new service therefore needs a field, a property and a line in this method.
            // If the line is left out, the field stays null and the property throws
            // NullReferenceException. The order of the lines does not matter, since each call only
            // builds a wrapper and resolves nothing.
            m_AlertsService = ResolveService<IAlertsService>();
            m_ApplicationsService = ResolveService<IApplicationsService>();
            m_LicensesService = ResolveService<ILicensesService>();
            m_PointsRulesService = ResolveService<IPointsRulesService>();
            m_ComputersService = ResolveService<IComputersService>();
            m_UsersService = ResolveService<IUsersService>();
            m_PurchasesService = ResolveService<IPurchasesService>();
            m_RolesService = ResolveService<IRolesService>();
            m_OperatorService = ResolveService<IAccountsService>();
            m_TargetsService = ResolveService<ITargetsService>();
            m_ActionsService = ResolveService<IActionsService>();
            m_RulesService = ResolveService<IRulesService>();

            // Assigned before m_DataInputsService, although the fields are declared the other way
            // round. Since no resolution happens here, the order changes nothing.
            m_DataImportService = ResolveService<IDataImportService>();

            m_SecurityService = ResolveService<ISecurityService>();

            m_VirtualMachinesService = ResolveService<IVirtualMachinesService>();
            m_VmPropertiesService = ResolveService<IVmPropertiesService>();
            m_EnterpriseGroupsService = ResolveService<IEnterpriseGroupsService>();

            // The DataInputs wrapper is built here, after several others. Nothing it holds is
            // resolved until the DataInputs property is first read.
            m_DataInputsService = ResolveService<IDataInputsService>();

            m_SitesService = ResolveService<ISitesService>();

            m_RestrictionsService = ResolveService<IRestrictionsService>();

            m_BeaconService = ResolveService<IBeaconService>();

            m_IIMSettingsService = ResolveService<IIMSettingsService>();
           
            m_DevicesService = ResolveService<IDevicesService>();

            m_SystemSettingsService = ResolveService<ISystemSettingsService>();

            m_ProductActivationService = ResolveService<IProductActivationService>();

            m_EULAService = ResolveService<IEULAService>();
            
            m_Warnings = ResolveService<IWarningsService>();

            m_ManagementService = ResolveService<IManagementService>();

            m_VendorService = ResolveService<IVendorService>();

            m_SystemHealthService = ResolveService<ISystemHealthService>();

            // This single wrapper backs both Currencies and Currency, so there is one assignment
            // for two properties.
            m_CurrencyService = ResolveService<ICurrencyService>();
            
            m_ContractService = ResolveService<IContractService>();

            m_PaymentScheduleService = ResolveService<IPaymentSchedulesService>();

            m_AssetServices = ResolveService<IAssetService>();

            // The first of two wrappers over IClustersService; this one backs the Cluster
            // property.
            m_ClusterService = ResolveService<IClustersService>();

            m_OracleLmsAuditEvidenceService = ResolveService<IOracleLmsAuditEvidenceService>();
            
            m_SystemOptionsService = ResolveService<ISystemOptionsService>();

            // The second wrapper over IClustersService, backing the Clusters property. Because it
            // is a separate Lazy, its factory runs on its own first read, apart from Cluster's.
            m_ClustersService = ResolveService<IClustersService>();

            m_ReportsService = ResolveService<IReportsService>();

            m_OracleInstanceService = ResolveService<IOracleInstanceService>();
            
            m_CustomPropertiesService = ResolveService<ICustomPropertiesService>();

            m_FileEvidenceService = ResolveService<IFileEvidenceService>();

            m_InstallerEvidenceService = ResolveService<IInstallerEvidenceService>();

            m_AccessEvidenceService = ResolveService<IAccessEvidenceService>();

            m_CALUsageInventoryService = ResolveService<ICALUsageInventoryService>();

            m_DocumentsService = ResolveService<IDocumentsService>();
            
            m_ActivityLogService = ResolveService<IActivityLogService>();

            m_InstallmentsService = ResolveService<IInstallmentsService>();

            m_WMIEvidenceService = ResolveService<IWMIEvidenceService>();

            m_FNMEAService = ResolveService<IFNMEAService>();

            m_IMSoftwareUsageService = ResolveService<IIMSoftwareUsageService>();

            m_ITaskExecutionStatusService = ResolveService<ITaskExecutionStatusService>();
            
            m_ContainersService = ResolveService<IContainersService>();

            m_ModelsService = ResolveService<IModelsService>();

            m_InventoryStatusAgentService = ResolveService<IInventoryAgentStatusService>();

            // The last assignment in the method. The constructor returns only after this line, so
            // every property is usable once construction completes.
            m_SAPService = ResolveService<ISAPService>();
        }

        /// <summary>
        /// Resolve the service from Autofac container 
        /// </summary>
        private Lazy<TService> ResolveService<TService>() where TService : class, ILogicService
        {
            // The lambda captures nothing but TService and reads DependencyResolver.Current only
            // when Value is first accessed. This means the resolver that is current at that moment
            // is the one used, not the one current during construction. The as cast turns a null
            // result or an object of another type into null, and Lazy caches that null. With the
            // default thread-safety mode, an exception thrown by GetService is also cached and
            // rethrown on every later read. The class constraint is what allows the as cast, and
            // ILogicService limits which interfaces can be requested.
            return new Lazy<TService>(() => DependencyResolver.Current.GetService(typeof(TService)) as TService);
        }
        #endregion
    }
}
