// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the database layer over the in-memory store.
using System.Collections.Generic;
using System.Data;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public class ComplianceDatabaseLayer : IComplianceDatabaseLayer, IDatabaseTransaction, ILicensingTables, IDiscoveryTables, ICoreTables, IAdministrationTables, GalveTix.Database.API.IDatabaseLayer
    {
        private readonly XpoSession m_Session = new XpoSession();

        static ComplianceDatabaseLayer()
        {
            ComplianceDatabase.EnsureCreated();
        }

        public ComplianceDatabaseLayer()
        {
            Procedures = new ComplianceProcedures(this);
            ComplianceTenantSetting = new ComplianceTenantSettingTable(m_Session);
            TimezoneType = new TimezoneTypeTable(m_Session);
            OperatorTenantSetting = new OperatorTenantSettingTable(m_Session);
            OperatorTaskTypeSetting = new OperatorTaskTypeSettingTable(m_Session);
            ComplianceCultureType = new ComplianceCultureTypeTable(m_Session);
            CurrentCultureType = new CurrentCultureTypeTable(m_Session);
            Currency = new CurrencyTable(m_Session);
            CurrencyI18N = new CurrencyI18NTable(m_Session);
            Country = new CountryTable(m_Session);
            Cookie = new CookieTable(m_Session);
            ComplianceOperatorCookieConsent = new ComplianceOperatorCookieConsentTable(m_Session);
            CompliancePredefinedSearch = new CompliancePredefinedSearchTable(m_Session);
            MasterConfigurationFileVersions = new MasterConfigurationFileVersionsTable(m_Session);
            ComplianceSearchType = new ComplianceSearchTypeTable(m_Session);
            ComplianceSavedSearchCurrentUser = new ComplianceSavedSearchCurrentUserTable(m_Session);
            ComplianceSavedSearch = new ComplianceSavedSearchTable(m_Session);
            ComplianceSearchFolder = new ComplianceSearchFolderTable(m_Session);
            DocumentHistory = new DocumentHistoryTable(m_Session);
            MasterConfigurationFileSelection = new MasterConfigurationFileSelectionTable(m_Session);
            BeaconTargetPropertyValue = new BeaconTargetPropertyValueTable(m_Session);
            BeaconRuleActionPropertyValue = new BeaconRuleActionPropertyValueTable(m_Session);
            BeaconRuleAction = new BeaconRuleActionTable(m_Session);
            BeaconRule = new BeaconRuleTable(m_Session);
            BeaconGroupBeaconTargetMapping = new BeaconGroupBeaconTargetMappingTable(m_Session);
            BeaconGroupBeaconMapping = new BeaconGroupBeaconMappingTable(m_Session);
            BeaconGroup = new BeaconGroupTable(m_Session);
            AvailablePackage = new AvailablePackageTable(m_Session);
            BeaconPropertyValue = new BeaconPropertyValueTable(m_Session);
            BeaconTarget = new BeaconTargetTable(m_Session);
            BeaconActivityStatus = new BeaconActivityStatusTable(m_Session);
            Site = new SiteTable(m_Session);
            BeaconPolicy = new BeaconPolicyTable(m_Session);
            BeaconSiteSubnetMapping = new BeaconSiteSubnetMappingTable(m_Session);
            SoftwareLicenseContractPaymentSchedule = new SoftwareLicenseContractPaymentScheduleTable(m_Session);
            ComplianceOperatorDashboard = new ComplianceOperatorDashboardTable(m_Session);
            ComplianceOperatorDashboardWidget = new ComplianceOperatorDashboardWidgetTable(m_Session);
            ComplianceOperatorDashboardView = new ComplianceOperatorDashboardViewTable(m_Session);
            DashboardTemplate = new DashboardTemplateTable(m_Session);
            DashboardTemplateWidget = new DashboardTemplateWidgetTable(m_Session);
            DashboardWidget = new DashboardWidgetTable(m_Session);
            AssetContractPaymentSchedule = new AssetContractPaymentScheduleTable(m_Session);
            PaymentScheduleDetail = new PaymentScheduleDetailTable(m_Session);
            ComplianceResponsibility = new ComplianceResponsibilityTable(m_Session);
            ContractTypeInfo = new ContractTypeInfoTable(m_Session);
            ContractStatus = new ContractStatusTable(m_Session);
            ContractUseRightIBM = new ContractUseRightIBMTable(m_Session);
            ContractUseRight = new ContractUseRightTable(m_Session);
            ContractVendor = new ContractVendorTable(m_Session);
            ComplianceConnectionParameter = new ComplianceConnectionParameterTable(m_Session);
            BatchProcessExecutionData = new BatchProcessExecutionDataTable(m_Session);
            ComplianceConnection = new ComplianceConnectionTable(m_Session);
            ComplianceSetting = new ComplianceSettingTable(m_Session);
            TaskExecutionStatus = new TaskExecutionStatusTable(m_Session);
            TaskExecutionStatusStep = new TaskExecutionStatusStepTable(m_Session);
            BatchProcessExecution = new BatchProcessExecutionTable(m_Session);
            SoftwareTitleAction = new SoftwareTitleActionInfoTable(m_Session);
            SoftwareTitleHierarchy = new SoftwareTitleHierarchyTable(m_Session);
            SoftwareTitleInstallerEvidence = new SoftwareTitleInstallerEvidenceTable(m_Session);
            SoftwareTitleAccessEvidence = new SoftwareTitleAccessEvidenceTable(m_Session);
            SoftwareTitleFileEvidence = new SoftwareTitleFileEvidenceTable(m_Session);
            InstallerEvidence = new InstallerEvidenceTable(m_Session);
            AccessEvidence = new AccessEvidenceTable(m_Session);
            FileEvidence = new FileEvidenceTable(m_Session);
            SoftwareTitleEdition = new SoftwareTitleEditionTable(m_Session);
            SoftwareTitleVersion = new SoftwareTitleVersionTable(m_Session);
            Tenant = new TenantTable(m_Session);
            SoftwareLicenseProduct = new SoftwareLicenseProductTable(m_Session);
            SoftwareTitleLicenseProposal = new SoftwareTitleLicenseProposalTable(m_Session);
            SoftwareTitleLicense = new SoftwareTitleLicenseTable(m_Session);
            SoftwareLicenseUseRightProposal = new SoftwareLicenseUseRightProposalTable(m_Session);
            SoftwareLicenseTypeChangeProposal = new SoftwareLicenseTypeChangeProposalTable(m_Session);
            SoftwareLicenseType = new SoftwareLicenseTypeTable(m_Session);
            SoftwareLicensePurchaseType = new SoftwareLicensePurchaseTypeTable(m_Session);
            SoftwareLicensePointsRuleSet = new SoftwareLicensePointsRuleSetTable(m_Session);
            SoftwareLicensePointsRule = new SoftwareLicensePointsRuleTable(m_Session);
            SoftwareLicensePointsRuleCloudServiceProvider = new SoftwareLicensePointsRuleCloudServiceProviderTable(m_Session);
            CloudServiceProvider = new CloudServiceProviderTable(m_Session);
            SoftwareLicenseMetricInfo = new SoftwareLicenseMetricInfoTable(m_Session);
            SoftwareLicenseKey = new SoftwareLicenseKeyTable(m_Session);
            SoftwareLicenseExemptionRole = new SoftwareLicenseExemptionRoleTable(m_Session);
            SoftwareLicenseExemptionReasonInfo = new SoftwareLicenseExemptionReasonInfoTable(m_Session);
            SoftwareLicenseDefinition = new SoftwareLicenseDefinitionTable(m_Session);
            SoftwareLicenseCloudServiceProvider = new SoftwareLicenseCloudServiceProviderTable(m_Session);
            SoftwareLicense = new SoftwareLicenseTable(m_Session);
            PurchaseProgram = new PurchaseProgramTable(m_Session);
            InstanceUser = new InstanceUserTable(m_Session);
            Instance = new InstanceTable(m_Session);
            LicenseUser = new LicenseUserTable(m_Session);
            Document = new DocumentTable(m_Session);
            BeaconPolicyPropertyValue = new BeaconPolicyPropertyValueTable(m_Session);
            SoftwareLicenseAllocation = new SoftwareLicenseAllocationTable(m_Session);
            ClusterComputer = new ClusterComputerTable(m_Session);
            VirtualizationProductName = new VirtualizationProductNameTable(m_Session);
            KnownOracleListener = new KnownOracleListenerTable(m_Session);
            KnownOracleService = new KnownOracleServiceTable(m_Session);
            GroupExPathCultureType = new GroupExPathCultureTypeTable(m_Session);
            ComplianceOperator = new ComplianceOperatorTable(m_Session);
            ComplianceOperatorTenant = new ComplianceOperatorTenantTable(m_Session);
            GroupEx = new GroupExTable(m_Session);
            ComplianceComputer = new ComplianceComputerTable(m_Session);
            Asset = new AssetTable(m_Session);
            ComplianceHistory = new ComplianceHistoryTable(m_Session);
            ComplianceComputerType = new ComplianceComputerTypeTable(m_Session);
            CloudServiceInstance = new CloudServiceInstanceTable(m_Session);
            ContainerImage = new ContainerImageTable(m_Session);
            CurrencyRate = new CurrencyRateTable(m_Session);
            CurrencyRateSnapshot = new CurrencyRateSnapshotTable(m_Session);
            MemberEx = new MemberExTable(m_Session);
            RoleI18N = new RoleI18NTable(m_Session);
            SAMLConfiguration = new SAMLConfigurationTable(m_Session);
            UIItemTargetSubType = new UIItemTargetSubTypeTable(m_Session);
            ResourceStringCultureType = new ResourceStringCultureTypeTable(m_Session);
            PurchaseOrder = new PurchaseOrderTable(m_Session);
            PurchaseOrderDetail = new PurchaseOrderDetailTable(m_Session);
            PurchaseOrderDetailStatus = new PurchaseOrderDetailStatusTable(m_Session);
            PurchaseOrderDetailType = new PurchaseOrderDetailTypeTable(m_Session);
            EntitlementTransaction = new EntitlementTransactionTable(m_Session);
            EntitlementTransactionOtherCandidate = new EntitlementTransactionOtherCandidateTable(m_Session);
            EntitlementRecommendation = new EntitlementRecommendationTable(m_Session);
            SoftwareSku = new SoftwareSkuTable(m_Session);
            SoftwareLicenseTypeI18N = new SoftwareLicenseTypeI18NTable(m_Session);
            Contract = new ContractTable(m_Session);
            Administration = new AdministrationTables(m_Session);
        }

        public IComplianceProcedures Procedures { get; private set; }

        public ComplianceTenantSettingTable ComplianceTenantSetting { get; private set; }

        public TimezoneTypeTable TimezoneType { get; private set; }

        public OperatorTenantSettingTable OperatorTenantSetting { get; private set; }

        public OperatorTaskTypeSettingTable OperatorTaskTypeSetting { get; private set; }

        public ComplianceCultureTypeTable ComplianceCultureType { get; private set; }

        public CurrentCultureTypeTable CurrentCultureType { get; private set; }

        public CurrencyTable Currency { get; private set; }

        public CurrencyI18NTable CurrencyI18N { get; private set; }

        public CountryTable Country { get; private set; }

        public CookieTable Cookie { get; private set; }

        public ComplianceOperatorCookieConsentTable ComplianceOperatorCookieConsent { get; private set; }

        public CompliancePredefinedSearchTable CompliancePredefinedSearch { get; private set; }

        public MasterConfigurationFileVersionsTable MasterConfigurationFileVersions { get; private set; }

        public ComplianceSearchTypeTable ComplianceSearchType { get; private set; }

        public ComplianceSavedSearchCurrentUserTable ComplianceSavedSearchCurrentUser { get; private set; }

        public ComplianceSavedSearchTable ComplianceSavedSearch { get; private set; }

        public ComplianceSearchFolderTable ComplianceSearchFolder { get; private set; }

        public DocumentHistoryTable DocumentHistory { get; private set; }

        public MasterConfigurationFileSelectionTable MasterConfigurationFileSelection { get; private set; }

        public BeaconTargetPropertyValueTable BeaconTargetPropertyValue { get; private set; }

        public BeaconRuleActionPropertyValueTable BeaconRuleActionPropertyValue { get; private set; }

        public BeaconRuleActionTable BeaconRuleAction { get; private set; }

        public BeaconRuleTable BeaconRule { get; private set; }

        public BeaconGroupBeaconTargetMappingTable BeaconGroupBeaconTargetMapping { get; private set; }

        public BeaconGroupBeaconMappingTable BeaconGroupBeaconMapping { get; private set; }

        public BeaconGroupTable BeaconGroup { get; private set; }

        public AvailablePackageTable AvailablePackage { get; private set; }

        public BeaconPropertyValueTable BeaconPropertyValue { get; private set; }

        public BeaconTargetTable BeaconTarget { get; private set; }

        public BeaconActivityStatusTable BeaconActivityStatus { get; private set; }

        public SiteTable Site { get; private set; }

        public BeaconPolicyTable BeaconPolicy { get; private set; }

        public BeaconSiteSubnetMappingTable BeaconSiteSubnetMapping { get; private set; }

        public SoftwareLicenseContractPaymentScheduleTable SoftwareLicenseContractPaymentSchedule { get; private set; }

        public ComplianceOperatorDashboardTable ComplianceOperatorDashboard { get; private set; }

        public ComplianceOperatorDashboardWidgetTable ComplianceOperatorDashboardWidget { get; private set; }

        public ComplianceOperatorDashboardViewTable ComplianceOperatorDashboardView { get; private set; }

        public DashboardTemplateTable DashboardTemplate { get; private set; }

        public DashboardTemplateWidgetTable DashboardTemplateWidget { get; private set; }

        public DashboardWidgetTable DashboardWidget { get; private set; }

        public AssetContractPaymentScheduleTable AssetContractPaymentSchedule { get; private set; }

        public PaymentScheduleDetailTable PaymentScheduleDetail { get; private set; }

        public ComplianceResponsibilityTable ComplianceResponsibility { get; private set; }

        public ContractTypeInfoTable ContractTypeInfo { get; private set; }

        public ContractStatusTable ContractStatus { get; private set; }

        public ContractUseRightIBMTable ContractUseRightIBM { get; private set; }

        public ContractUseRightTable ContractUseRight { get; private set; }

        public ContractVendorTable ContractVendor { get; private set; }

        public ComplianceConnectionParameterTable ComplianceConnectionParameter { get; private set; }

        public BatchProcessExecutionDataTable BatchProcessExecutionData { get; private set; }

        public ComplianceConnectionTable ComplianceConnection { get; private set; }

        public ComplianceSettingTable ComplianceSetting { get; private set; }

        public TaskExecutionStatusTable TaskExecutionStatus { get; private set; }

        public TaskExecutionStatusStepTable TaskExecutionStatusStep { get; private set; }

        public BatchProcessExecutionTable BatchProcessExecution { get; private set; }

        public SoftwareTitleActionInfoTable SoftwareTitleAction { get; private set; }

        public SoftwareTitleHierarchyTable SoftwareTitleHierarchy { get; private set; }

        public SoftwareTitleInstallerEvidenceTable SoftwareTitleInstallerEvidence { get; private set; }

        public SoftwareTitleAccessEvidenceTable SoftwareTitleAccessEvidence { get; private set; }

        public SoftwareTitleFileEvidenceTable SoftwareTitleFileEvidence { get; private set; }

        public InstallerEvidenceTable InstallerEvidence { get; private set; }

        public AccessEvidenceTable AccessEvidence { get; private set; }

        public FileEvidenceTable FileEvidence { get; private set; }

        public SoftwareTitleEditionTable SoftwareTitleEdition { get; private set; }

        public SoftwareTitleVersionTable SoftwareTitleVersion { get; private set; }

        public TenantTable Tenant { get; private set; }

        public SoftwareLicenseProductTable SoftwareLicenseProduct { get; private set; }

        public SoftwareTitleLicenseProposalTable SoftwareTitleLicenseProposal { get; private set; }

        public SoftwareTitleLicenseTable SoftwareTitleLicense { get; private set; }

        public SoftwareLicenseUseRightProposalTable SoftwareLicenseUseRightProposal { get; private set; }

        public SoftwareLicenseTypeChangeProposalTable SoftwareLicenseTypeChangeProposal { get; private set; }

        public SoftwareLicenseTypeTable SoftwareLicenseType { get; private set; }

        public SoftwareLicensePurchaseTypeTable SoftwareLicensePurchaseType { get; private set; }

        public SoftwareLicensePointsRuleSetTable SoftwareLicensePointsRuleSet { get; private set; }

        public SoftwareLicensePointsRuleTable SoftwareLicensePointsRule { get; private set; }

        public SoftwareLicensePointsRuleCloudServiceProviderTable SoftwareLicensePointsRuleCloudServiceProvider { get; private set; }

        public CloudServiceProviderTable CloudServiceProvider { get; private set; }

        public SoftwareLicenseMetricInfoTable SoftwareLicenseMetricInfo { get; private set; }

        public SoftwareLicenseKeyTable SoftwareLicenseKey { get; private set; }

        public SoftwareLicenseExemptionRoleTable SoftwareLicenseExemptionRole { get; private set; }

        public SoftwareLicenseExemptionReasonInfoTable SoftwareLicenseExemptionReasonInfo { get; private set; }

        public SoftwareLicenseDefinitionTable SoftwareLicenseDefinition { get; private set; }

        public SoftwareLicenseCloudServiceProviderTable SoftwareLicenseCloudServiceProvider { get; private set; }

        public SoftwareLicenseTable SoftwareLicense { get; private set; }

        public PurchaseOrderTable PurchaseOrder { get; private set; }

        public PurchaseOrderDetailTable PurchaseOrderDetail { get; private set; }

        public PurchaseOrderDetailStatusTable PurchaseOrderDetailStatus { get; private set; }

        public PurchaseOrderDetailTypeTable PurchaseOrderDetailType { get; private set; }

        public EntitlementTransactionTable EntitlementTransaction { get; private set; }

        public EntitlementTransactionOtherCandidateTable EntitlementTransactionOtherCandidate { get; private set; }

        public EntitlementRecommendationTable EntitlementRecommendation { get; private set; }

        public SoftwareSkuTable SoftwareSku { get; private set; }

        public SoftwareLicenseTypeI18NTable SoftwareLicenseTypeI18N { get; private set; }

        public ContractTable Contract { get; private set; }

        public AdministrationTables Administration { get; private set; }

        public PurchaseProgramTable PurchaseProgram { get; private set; }

        public InstanceUserTable InstanceUser { get; private set; }

        public InstanceTable Instance { get; private set; }

        public LicenseUserTable LicenseUser { get; private set; }

        public DocumentTable Document { get; private set; }

        public BeaconPolicyPropertyValueTable BeaconPolicyPropertyValue { get; private set; }

        public SoftwareLicenseAllocationTable SoftwareLicenseAllocation { get; private set; }

        public ClusterComputerTable ClusterComputer { get; private set; }

        public VirtualizationProductNameTable VirtualizationProductName { get; private set; }

        public KnownOracleListenerTable KnownOracleListener { get; private set; }

        public KnownOracleServiceTable KnownOracleService { get; private set; }

        public GroupExPathCultureTypeTable GroupExPathCultureType { get; private set; }

        public ComplianceOperatorTable ComplianceOperator { get; private set; }

        public ComplianceOperatorTenantTable ComplianceOperatorTenant { get; private set; }

        public GroupExTable GroupEx { get; private set; }

        public ComplianceComputerTable ComplianceComputer { get; private set; }

        public AssetTable Asset { get; private set; }

        public ComplianceHistoryTable ComplianceHistory { get; private set; }

        public ComplianceComputerTypeTable ComplianceComputerType { get; private set; }

        public CloudServiceInstanceTable CloudServiceInstance { get; private set; }

        public ContainerImageTable ContainerImage { get; private set; }

        public CurrencyRateTable CurrencyRate { get; private set; }

        public CurrencyRateSnapshotTable CurrencyRateSnapshot { get; private set; }

        public MemberExTable MemberEx { get; private set; }

        public RoleI18NTable RoleI18N { get; private set; }

        public SAMLConfigurationTable SAMLConfiguration { get; private set; }

        public UIItemTargetSubTypeTable UIItemTargetSubType { get; private set; }

        public ResourceStringCultureTypeTable ResourceStringCultureType { get; private set; }

        public DatabaseParameter CreateParameter(string name, object value, DbType dbType, ParameterDirection direction)
        {
            return new DatabaseParameter(name, value, dbType, direction);
        }

        public DatabaseParameter CreateParameter(string name, object value)
        {
            return new DatabaseParameter(name, value, DbType.Object, ParameterDirection.Input);
        }

        /// <summary>
        /// Runs the registered procedure on the layer's session with the parameters; the rows that it returns, each
        /// column set to the property of the same name.
        /// </summary>
        public TCollection GetResults<TCollection, TEntity>(TableBase<TEntity, TCollection> table, string procedureName, params DatabaseParameter[] parameters)
            where TCollection : List<TEntity>, new()
        {
            var result = new TCollection();
            result.AddRange(m_Session.GetObjectsFromSproc<TEntity>(procedureName, parameters));
            return result;
        }

        /// <summary>
        /// Runs the registered procedure on the layer's session with the parameters; the rows that it returns by
        /// their column names. It sets the values of the output parameters.
        /// </summary>
        public DatabaseObjectCollection GetResults(string procedureName, params DatabaseParameter[] parameters)
        {
            return new DatabaseObjectCollection(m_Session.GetRowsFromSproc(procedureName, parameters));
        }

        public DatabaseParameter CreateParameter(string name, DbType dbType, ParameterDirection direction)
        {
            return new DatabaseParameter(name, null, dbType, direction);
        }

        /// <summary>
        /// Runs the registered procedure on the layer's session; it is given the parameters, and sets the values of the output ones.
        /// </summary>
        public void Execute(string procedureName, params DatabaseParameter[] parameters)
        {
            m_Session.ExecuteProcedure(procedureName, parameters);
        }

        public void BeginTransaction()
        {
            m_Session.BeginTransaction();
        }

        public void Save(object row)
        {
            m_Session.Save(row);
        }

        public void CommitTransaction()
        {
            m_Session.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            m_Session.RollbackTransaction();
        }

        public DatabaseTransactionScope DoTransaction()
        {
            m_Session.BeginTransaction();
            return new DatabaseTransactionScope(m_Session.CommitTransaction, () => { if (m_Session.InTransaction) { m_Session.RollbackTransaction(); } });
        }

        public XpoSession GetXpoSession()
        {
            return m_Session;
        }

        public XpoSession Session
        {
            get { return m_Session; }
        }

        public XpoSession CreateXpoSession()
        {
            return new XpoSession();
        }

        public void Dispose()
        {
            m_Session.Dispose();
        }
    }
}
