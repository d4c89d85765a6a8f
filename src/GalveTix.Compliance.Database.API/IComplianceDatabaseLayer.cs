using System;
using System.Collections.Generic;
using System.Data;
using GalveTix.Database;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The compliance database of the active tenant: its tables, its stored procedures and its sessions.
    /// </summary>
    public interface IComplianceDatabaseLayer : IDisposable
    {
        /// <summary>
        /// The stored procedures of the compliance database.
        /// </summary>
        IComplianceProcedures Procedures { get; }

        ComplianceTenantSettingTable ComplianceTenantSetting { get; }

        TimezoneTypeTable TimezoneType { get; }

        OperatorTenantSettingTable OperatorTenantSetting { get; }

        OperatorTaskTypeSettingTable OperatorTaskTypeSetting { get; }

        ComplianceCultureTypeTable ComplianceCultureType { get; }

        CurrentCultureTypeTable CurrentCultureType { get; }

        CurrencyTable Currency { get; }

        CurrencyI18NTable CurrencyI18N { get; }

        CountryTable Country { get; }

        CookieTable Cookie { get; }

        ComplianceOperatorCookieConsentTable ComplianceOperatorCookieConsent { get; }

        CompliancePredefinedSearchTable CompliancePredefinedSearch { get; }

        GroupExPathCultureTypeTable GroupExPathCultureType { get; }

        ComplianceOperatorTable ComplianceOperator { get; }

        ComplianceOperatorTenantTable ComplianceOperatorTenant { get; }

        GroupExTable GroupEx { get; }

        BeaconTargetTable BeaconTarget { get; }

        ComplianceComputerTable ComplianceComputer { get; }

        AssetTable Asset { get; }

        ComplianceHistoryTable ComplianceHistory { get; }

        ComplianceComputerTypeTable ComplianceComputerType { get; }

        CloudServiceProviderTable CloudServiceProvider { get; }

        CloudServiceInstanceTable CloudServiceInstance { get; }

        MemberExTable MemberEx { get; }

        RoleI18NTable RoleI18N { get; }

        SAMLConfigurationTable SAMLConfiguration { get; }

        UIItemTargetSubTypeTable UIItemTargetSubType { get; }

        ResourceStringCultureTypeTable ResourceStringCultureType { get; }

        /// <summary>
        /// A parameter, with its value, for <see cref="Execute"/>.
        /// </summary>
        DatabaseParameter CreateParameter(string name, object value, DbType dbType, ParameterDirection direction);

        /// <summary>
        /// An input parameter with its value, for <see cref="GetResults{TCollection, TEntity}"/>.
        /// </summary>
        DatabaseParameter CreateParameter(string name, object value);

        /// <summary>
        /// The rows of the table that a stored procedure selects for the parameters.
        /// </summary>
        TCollection GetResults<TCollection, TEntity>(TableBase<TEntity, TCollection> table, string procedureName, params DatabaseParameter[] parameters)
            where TCollection : List<TEntity>, new();

        /// <summary>
        /// The rows of the result set that a stored procedure selects for the parameters; its output parameters take
        /// the values that it sets.
        /// </summary>
        DatabaseObjectCollection GetResults(string procedureName, params DatabaseParameter[] parameters);

        /// <summary>
        /// A parameter without a value, such as an output parameter, for <see cref="Execute"/>.
        /// </summary>
        DatabaseParameter CreateParameter(string name, DbType dbType, ParameterDirection direction);

        /// <summary>
        /// Runs a stored procedure with the parameters; its output parameters take the values that it sets.
        /// </summary>
        void Execute(string procedureName, params DatabaseParameter[] parameters);

        /// <summary>
        /// Stores a row of any table.
        /// </summary>
        void Save(object row);

        /// <summary>
        /// Begins a transaction on the layer's session.
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Commits the layer's transaction.
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Begins a transaction that is rolled back at the end of the scope unless it was committed.
        /// </summary>
        GalveTix.Database.API.DatabaseTransactionScope DoTransaction();

        /// <summary>
        /// Rolls the layer's transaction back.
        /// </summary>
        void RollbackTransaction();

        SoftwareLicenseAllocationTable SoftwareLicenseAllocation { get; }

        ClusterComputerTable ClusterComputer { get; }

        BeaconPolicyPropertyValueTable BeaconPolicyPropertyValue { get; }

        DocumentTable Document { get; }

        DocumentHistoryTable DocumentHistory { get; }

        InstanceUserTable InstanceUser { get; }

        InstanceTable Instance { get; }

        LicenseUserTable LicenseUser { get; }

        PurchaseProgramTable PurchaseProgram { get; }

        SoftwareLicenseTable SoftwareLicense { get; }

        SoftwareLicenseCloudServiceProviderTable SoftwareLicenseCloudServiceProvider { get; }

        SoftwareLicenseDefinitionTable SoftwareLicenseDefinition { get; }

        SoftwareLicenseExemptionReasonInfoTable SoftwareLicenseExemptionReasonInfo { get; }

        SoftwareLicenseExemptionRoleTable SoftwareLicenseExemptionRole { get; }

        SoftwareLicenseKeyTable SoftwareLicenseKey { get; }

        SoftwareLicenseMetricInfoTable SoftwareLicenseMetricInfo { get; }

        SoftwareLicensePointsRuleSetTable SoftwareLicensePointsRuleSet { get; }

        SoftwareLicensePointsRuleTable SoftwareLicensePointsRule { get; }

        SoftwareLicensePointsRuleCloudServiceProviderTable SoftwareLicensePointsRuleCloudServiceProvider { get; }

        SoftwareLicensePurchaseTypeTable SoftwareLicensePurchaseType { get; }

        SoftwareLicenseTypeTable SoftwareLicenseType { get; }

        SoftwareLicenseTypeChangeProposalTable SoftwareLicenseTypeChangeProposal { get; }

        SoftwareLicenseUseRightProposalTable SoftwareLicenseUseRightProposal { get; }

        SoftwareTitleLicenseTable SoftwareTitleLicense { get; }

        SoftwareTitleLicenseProposalTable SoftwareTitleLicenseProposal { get; }

        TenantTable Tenant { get; }

        SoftwareTitleVersionTable SoftwareTitleVersion { get; }

        SoftwareTitleEditionTable SoftwareTitleEdition { get; }

        SoftwareTitleInstallerEvidenceTable SoftwareTitleInstallerEvidence { get; }

        SoftwareTitleAccessEvidenceTable SoftwareTitleAccessEvidence { get; }

        SoftwareTitleFileEvidenceTable SoftwareTitleFileEvidence { get; }

        InstallerEvidenceTable InstallerEvidence { get; }

        AccessEvidenceTable AccessEvidence { get; }

        FileEvidenceTable FileEvidence { get; }

        SoftwareTitleHierarchyTable SoftwareTitleHierarchy { get; }

        SoftwareTitleActionInfoTable SoftwareTitleAction { get; }

        BeaconSiteSubnetMappingTable BeaconSiteSubnetMapping { get; }

        BeaconPolicyTable BeaconPolicy { get; }

        SiteTable Site { get; }

        PaymentScheduleDetailTable PaymentScheduleDetail { get; }

        ComplianceOperatorDashboardTable ComplianceOperatorDashboard { get; }

        ComplianceOperatorDashboardWidgetTable ComplianceOperatorDashboardWidget { get; }

        ComplianceOperatorDashboardViewTable ComplianceOperatorDashboardView { get; }

        DashboardTemplateTable DashboardTemplate { get; }

        DashboardTemplateWidgetTable DashboardTemplateWidget { get; }

        DashboardWidgetTable DashboardWidget { get; }

        AssetContractPaymentScheduleTable AssetContractPaymentSchedule { get; }

        SoftwareLicenseContractPaymentScheduleTable SoftwareLicenseContractPaymentSchedule { get; }

        ContractVendorTable ContractVendor { get; }

        ContractUseRightTable ContractUseRight { get; }

        ContractUseRightIBMTable ContractUseRightIBM { get; }

        ContractStatusTable ContractStatus { get; }

        ContractTypeInfoTable ContractTypeInfo { get; }

        ComplianceResponsibilityTable ComplianceResponsibility { get; }

        TaskExecutionStatusTable TaskExecutionStatus { get; }

        TaskExecutionStatusStepTable TaskExecutionStatusStep { get; }

        BatchProcessExecutionTable BatchProcessExecution { get; }

        ComplianceSettingTable ComplianceSetting { get; }

        ComplianceConnectionTable ComplianceConnection { get; }

        BatchProcessExecutionDataTable BatchProcessExecutionData { get; }

        ComplianceConnectionParameterTable ComplianceConnectionParameter { get; }

        BeaconActivityStatusTable BeaconActivityStatus { get; }

        BeaconPropertyValueTable BeaconPropertyValue { get; }

        AvailablePackageTable AvailablePackage { get; }

        BeaconGroupTable BeaconGroup { get; }

        BeaconGroupBeaconMappingTable BeaconGroupBeaconMapping { get; }

        BeaconGroupBeaconTargetMappingTable BeaconGroupBeaconTargetMapping { get; }

        BeaconRuleTable BeaconRule { get; }

        BeaconRuleActionTable BeaconRuleAction { get; }

        BeaconRuleActionPropertyValueTable BeaconRuleActionPropertyValue { get; }

        BeaconTargetPropertyValueTable BeaconTargetPropertyValue { get; }

        MasterConfigurationFileSelectionTable MasterConfigurationFileSelection { get; }

        ComplianceSearchFolderTable ComplianceSearchFolder { get; }

        ComplianceSavedSearchTable ComplianceSavedSearch { get; }

        ComplianceSavedSearchCurrentUserTable ComplianceSavedSearchCurrentUser { get; }

        ComplianceSearchTypeTable ComplianceSearchType { get; }

        MasterConfigurationFileVersionsTable MasterConfigurationFileVersions { get; }

        /// <summary>
        /// The session that this layer shares with its callers.
        /// </summary>
        XpoSession GetXpoSession();

        PurchaseOrderTable PurchaseOrder { get; }

        PurchaseOrderDetailTable PurchaseOrderDetail { get; }

        PurchaseOrderDetailStatusTable PurchaseOrderDetailStatus { get; }

        PurchaseOrderDetailTypeTable PurchaseOrderDetailType { get; }

        EntitlementTransactionTable EntitlementTransaction { get; }

        EntitlementTransactionOtherCandidateTable EntitlementTransactionOtherCandidate { get; }

        EntitlementRecommendationTable EntitlementRecommendation { get; }

        SoftwareSkuTable SoftwareSku { get; }

        SoftwareLicenseTypeI18NTable SoftwareLicenseTypeI18N { get; }

        ContractTable Contract { get; }

        /// <summary>
        /// The administration tables, such as the tenant settings.
        /// </summary>
        AdministrationTables Administration { get; }

        /// <summary>
        /// The session that this layer shares with its callers.
        /// </summary>
        XpoSession Session { get; }

        /// <summary>
        /// A new private session.
        /// </summary>
        XpoSession CreateXpoSession();
    }
}
