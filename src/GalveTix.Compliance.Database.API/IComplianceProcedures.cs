using System;
using System.Collections.Generic;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The stored procedures of the compliance database.
    /// </summary>
    public interface IComplianceProcedures
    {
        /// <summary>
        /// Creates a purchase order of baseline purchases from a licence statement's rows (XML, the
        /// BaselineData of MicrosoftPivotData); answers the new purchase order's ID.
        /// </summary>
        int PurchaseOrderProcessBaseline(string source, System.DateTime baselineDate, string recordSet, int operatorID);

        /// <summary>
        /// The beacon that ran a business import task execution.
        /// </summary>
        Beacon BeaconGetByBusinessImportExecutionStatusID(int taskExecutionStatusID);

        /// <summary>
        /// The latest execution of a batch process type that the operator requested; null where there is none.
        /// </summary>
        BatchProcessExecution GetMostRecentBatchProcessExecutionForOperatorLogin(string operatorLogin, int batchProcessTypeID);

        /// <summary>
        /// What a purchase order import that the operator ran in the period changed, and the alerts that it raised.
        /// </summary>
        PurchaseOrderImportSummary GetPurchaseOrderImportSummary(DateTime importStartTime, DateTime importEndTime, string operatorLogin);

        /// <summary>
        /// Removes the shutdown messages whose expiry date has passed and returns the others.
        /// </summary>
        IList<SystemShutdownI18N> SystemShutdownI18NRemoveExpiredAndGetAll();

        /// <summary>
        /// The feature usage evidence of an Oracle option on an Oracle instance, one row per evidence.
        /// </summary>
        IList<DatabaseObject> GetOracleFeatureEvidences(int instanceId, int optionSoftwareTitleId);

        /// <summary>
        /// The names and values that inventory reported for an instance.
        /// </summary>
        IList<AttributeInfo> InstanceAttributeGetAllByInstanceID(int instanceID);

        /// <summary>
        /// The current rate of the operator's default currency, else of the tenant's; of the given currency where one is given.
        /// </summary>
        CurrencyRateInfo CurrencyRateInfoGetUserDefault(int? currencyID);

        /// <summary>
        /// The log file that a task, or one step of a task, wrote.
        /// </summary>
        byte[] GetLogFileByTaskExecutionStep(bool isTask, int taskStepID);

        /// <summary>
        /// The roles whose enterprise scope holds the group.
        /// </summary>
        GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID);

        /// <summary>
        /// Sets the region of the locations whose GroupExIDs the comma-separated list holds; returns how many it set.
        /// </summary>
        int AssignRegionToLocations(string groupIDs, int regionID);

        /// <summary>
        /// Clears the region of the locations whose GroupExIDs the comma-separated list holds; returns how many it cleared.
        /// </summary>
        int RemoveRegionFromLocations(string groupIDs);

        /// Enables or disables the operators.
        /// </summary>
        void ComplianceOperatorUpdateEnabledStateByOperatorIDs(int[] complianceOperatorIDs, bool isEnabled);

        /// <summary>
        /// The number of operators in the group whose login or name holds the filter text.
        /// </summary>
        int GroupMemberExtendedGetAllOperatorsByGroupIDCount(int groupID, string filter, bool includeDisabled, bool globalOperatorsOnly);

        /// <summary>
        /// The groups with the given IDs, and the roots of every group tree.
        /// </summary>
        GroupExCollection GroupExGetManyByIDWithRoots(string[] groupIDs);

        /// <summary>
        /// The business views that the operator may use: the roots of the group trees.
        /// </summary>
        GroupExtendedCollection GroupExtendedGetAccessibleBusinessView(bool restrictToOperatorScope);

        /// <summary>
        /// The most recent completed execution of a type of batch process, or null where none has completed.
        /// </summary>
        BatchProcessExecution GetMostRecentCompletedBatchProcessExecutionByType(int batchProcessTypeID);

        /// <summary>
        /// The roles that computers can play, with their names in the operator's language.
        /// </summary>
        ComplianceComputerRoleCollection ComplianceComputerRoleGetAllI18N();

        /// <summary>
        /// The alerts about the licences, with their types' names and messages.
        /// </summary>
        AlertInfoCollection GetAlertsBySoftwareLicenseIDs(int[] softwareLicenseIDs);

        /// <summary>
        /// The alerts about the discovered devices, with their types' names and messages.
        /// </summary>
        AlertInfoCollection GetAlertsByDeviceIDs(int[] deviceIDs);

        /// <summary>
        /// The alerts about the inventory beacons, with their types' names and messages.
        /// </summary>
        AlertInfoCollection GetAlertsByBeaconIDs(int[] beaconIDs);

        /// <summary>
        /// The inventory agent package that the agents' policy upgrades to: the latest agent package in use by the policy, if any.
        /// </summary>
        AvailablePackage GetActiveAvailablePackage();

        /// <summary>
        /// Puts the inventory beacons in the beacon group, or in none where the group is null.
        /// </summary>
        void BeaconGroupBeaconsUpdateForAll(int[] beaconIDs, int? beaconGroupID);

        /// <summary>
        /// Makes the beacon group serve the beacon targets, or none where the group is null.
        /// </summary>
        void BeaconGroupTargetsUpdateForAll(int[] beaconTargetIDs, int? beaconGroupID);

        /// <summary>
        /// Stores a device that an operator entered; returns its key.
        /// </summary>
        int DiscoveredDeviceAddManual(int complianceComputerID, string deviceName, string ntDomainName, string dnsFullName, string ipAddress, string operatingSystem, string physicalAddress, bool isAgentInstalled, int virtualizationProductNameID, int virtualizationPort, bool isSqlServer, bool isVdiBroker, string brokerProduct, bool isVdi);

        /// <summary>
        /// Stores an operator's changes to a device; a virtualization host, SQL server flag of 1 sets it.
        /// </summary>
        void DiscoveredDeviceUpdateManual(int deviceID, string deviceName, string ntDomainName, string dnsFullName, string ipAddress, string operatingSystem, string physicalAddress, bool isAgentInstalled, int isVirtualizationHost, int virtualizationProductNameID, int virtualizationPort, int isSqlServer, bool isVdiBroker, string brokerProduct, bool isVdi);

        /// <summary>
        /// Works out the groups that the device is a member of: the site whose subnet holds its address.
        /// </summary>
        void DiscoveredDeviceCalculateMembers(int deviceID);

        /// <summary>
        /// Deletes the device, with the Oracle listeners and services known on it and its task statuses.
        /// </summary>
        void RemoveDiscoveredDevice(int deviceID, bool removeRelated);

        /// <summary>
        /// The devices that have any of the names or the physical address.
        /// </summary>
        System.Collections.Generic.List<NetworkDeviceInfo> NetworkDeviceGetByAnyUniqueFields(string deviceName, string ntDomainName, string dnsFullName, string physicalAddress);

        /// <summary>
        /// The devices that a device with these values duplicates: the same name in the same domain, the same DNS name, or the same physical and IP address.
        /// </summary>
        System.Collections.Generic.List<NetworkDeviceInfo> NetworkDeviceFindDuplicateToMergeWith(string deviceName, string ntDomainName, string dnsFullName, string physicalAddress, string ipAddress);

        /// <summary>
        /// The connection of the type with the connection string, or null where there is none.
        /// </summary>
        ComplianceConnection GetComplianceConnectionByConnectionTypeAndConnectionString(string connectionType, string connectionString);

        /// <summary>
        /// The licence's allocation to the user, or to the user's access from elsewhere (both as given, either
        /// may be null), or null where the licence has none.
        /// </summary>
        SoftwareLicenseAllocation GetSoftwareLicenseAllocationByComplianceUserIDOrAccessingUserID(int softwareLicenseID, int? complianceUserID, int? accessingUserID);

        /// <summary>
        /// Raises or clears the alert on each purchase order line that no remaining licence takes entitlements from.
        /// </summary>
        void ProcessAlertsForPurchaseOrderDetailsRelatedToLicense(int[] purchaseOrderDetailIDs);

        /// <summary>
        /// Raises or clears the alert on each licence that is allocated to computers of cloud service providers
        /// that its use rights do not cover.
        /// </summary>
        void ProcessAlertsForSoftwareLicensesCloudServiceProviders(int[] softwareLicenseIDs);

        /// <summary>
        /// Raises or clears the alert on each licence whose maintenance purchases have all expired, unless the
        /// licence allows its maintenance to expire.
        /// </summary>
        void ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(int[] softwareLicenseIDs);

        /// <summary>
        /// Recomputes the applications that the licence covers through the upgrade and downgrade rights of its
        /// products, beside those it covers by name.
        /// </summary>
        void ReApplySoftwareTitlesByUpDownGradeRights(IComplianceDatabaseLayer databaseLayer, int softwareLicenseID);

        /// <summary>
        /// Deletes the exemption reason.
        /// </summary>
        void SoftwareLicenseExemptionReasonDelete(int softwareLicenseExemptionReasonID);

        /// <summary>
        /// The exemption reason of the name, created where there is none.
        /// </summary>
        SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonEnsureExists(string exemptionReason);

        /// <summary>
        /// Whether any licence allocation gives the exemption reason.
        /// </summary>
        bool SoftwareLicenseExemptionReasonIsUsed(int softwareLicenseExemptionReasonID);

        /// <summary>
        /// Renames the exemption reason and returns it, or null where there is none with the ID.
        /// </summary>
        SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonRename(int softwareLicenseExemptionReasonID, string exemptionReason);

        /// <summary>
        /// Whether any purchase that the licence takes entitlements from buys maintenance.
        /// </summary>
        bool SoftwareLicenseHasMaintenance(int softwareLicenseID);

        /// <summary>
        /// The ID of the licence type's metric of the name, created where there is none; null for an empty name.
        /// </summary>
        int? SoftwareLicenseMetricEnsureExists(string name, int softwareLicenseTypeID);

        /// <summary>
        /// Renames the metric and sets the licence type it belongs to.
        /// </summary>
        void SoftwareLicenseMetricRename(int softwareLicenseMetricID, int softwareLicenseTypeID, string name);

        /// <summary>
        /// Removes the licence's values of custom properties that its new licence type does not have.
        /// </summary>
        void SoftwareLicensePropertiesSynchronizeOnLicenseTypeChange(int softwareLicenseID, int softwareLicenseTypeID);

        /// <summary>
        /// The editions of the application's product that weigh less than the application's edition.
        /// </summary>
        SoftwareTitleEditionCollection SoftwareTitleEditionGetAllByFullNameAndLesserThanWeight(int softwareTitleID);

        /// <summary>
        /// The application that the Application Recognition Library knows by the ID, or null.
        /// </summary>
        SoftwareTitle SoftwareTitleGetBySoftwareRecognitionID(string softwareRecognitionID);

        /// <summary>
        /// The application with its publisher, product, version and edition names, or null.
        /// </summary>
        void ProcessAlertsForSoftwareTitles(int[] softwareTitleIDs);

        void SoftwareTitleDeleteByManySoftwareTitleIDs(int[] softwareTitleIDs);

        void SoftwareTitleRemoveOrphanedProperties();

        void SoftwareLicenseProductRepairMissingCurrentSoftwareTitles();

        SoftwareTitle SoftwareTitleGetByPublisherNameProductNameVersionNameEditionName(string publisher, string product, string version, string edition, int operatorManageStateID);

        SoftwareTitleHierarchyCollection SoftwareTitleHierarchyGetManyByChildSoftwareTitleID(int[] childSoftwareTitleIDs);

        SoftwareTitleHierarchyCollection SoftwareTitleHierarchyGetManyByParentSoftwareTitleID(int[] parentSoftwareTitleIDs);

        void SoftwareTitleRecalculateOperatorManageState(int[] softwareTitleIDs);

        void SoftwareTitleSuiteRecalculateMinNumberApps(int[] softwareTitleIDs);

        SoftwareTitleInstallerEvidenceCollection InstallerEvidenceInfoGetManyBySoftwareTitle(SoftwareTitleInstallerEvidenceTable table, int[] softwareTitleIDs);

        void InstallerEvidenceRecalculateOperatorManageState(int[] installerEvidenceIDs);

        SoftwareTitleInstallerEvidenceCollection SoftwareTitleInfoGetManyByInstallerEvidence(SoftwareTitleInstallerEvidenceTable table, int installerEvidenceID);

        SoftwareTitleInstallerEvidenceCollection SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs(int[] installerEvidenceIDs);

        void SoftwareTitleInstallerEvidenceRemoveAllLocalByManyInstallerEvidenceIDs(int[] installerEvidenceIDs);

        void InstallerEvidenceSetIgnoredColumnOnMany(int[] installerEvidenceIDs, bool ignored);

        SoftwareTitleAccessEvidenceCollection SoftwareTitleInfoGetManyByAccessEvidence(SoftwareTitleAccessEvidenceTable table, int[] accessEvidenceIDs);

        SoftwareTitleAccessEvidenceCollection SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs(int[] accessEvidenceIDs);

        void SoftwareTitleAccessEvidenceRemoveAllLocalByManyAccessEvidenceIDs(int[] accessEvidenceIDs);

        void AccessEvidenceRecalculateOperatorManageState(int[] accessEvidenceIDs);

        void AccessEvidenceSetIgnoredColumnOnMany(int[] accessEvidenceIDs, bool ignored);

        SoftwareTitleFileEvidenceCollection SoftwareTitleFileEvidenceGetAllByManyFileEvidenceIDs(int[] fileEvidenceIDs);

        void SoftwareTitleFileEvidenceRemoveAllLocalByManyFileEvidenceIDs(int[] fileEvidenceIDs);

        void FileEvidenceRecalculateOperatorManageState(int[] fileEvidenceIDs);

        void FileEvidenceSetIgnoredColumnOnMany(int[] fileEvidenceIDs, bool ignored);

        SoftwareTitleInfo SoftwareTitleInfoRetrieveBySoftwareTitleID(int softwareTitleID);

        /// <summary>
        /// The versions of the application's product that weigh more than the application's version.
        /// </summary>
        SoftwareTitleVersionCollection SoftwareTitleVersionGetAllByFullNameAndGreaterThanWeight(int softwareTitleID);

        /// <summary>
        /// The versions of the application's product that weigh less than the application's version.
        /// </summary>
        SoftwareTitleVersionCollection SoftwareTitleVersionGetAllByFullNameAndLesserThanWeight(int softwareTitleID);

        /// <summary>
        /// Deletes the points rule sets with the IDs; fails, deleting none, where a licence uses one of them.
        /// </summary>
        void SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs(IEnumerable<int> softwareLicensePointsRuleSetIDs);

        /// <summary>
        /// Makes the host the host of the virtual machines (no host where it is null).
        /// </summary>
        void VirtualMachineUpdateHostForAll(int[] virtualMachineIDs, int? hostComplianceComputerID, string createdBy, string updatedBy, System.DateTime updated);

        void RemoveCloudServiceInstancesByComplianceComputerIDs(int[] complianceComputerIDs);

        void RemoveCloudServiceHostDataByComplianceComputerIDs(int[] complianceComputerIDs);

        /// <summary>
        /// The virtual machine rows of the computers that are virtual machines, by computer ID.
        /// </summary>
        System.Collections.Generic.Dictionary<int, VirtualMachineInfo> VirtualMachineInfoGetAllByManyComputerID(int[] complianceComputerIDs);

        void StoreCloudServiceInstance(CloudServiceInstance instance);

        void StoreCloudServiceHostInstance(VMHostProperty host);

        int ComputerGetActiveCount();

        int ServerGetActiveCount();

        bool IsServerOperatingSystemProcedure(string operatingSystem);

        VirtualMachineInfoCollection GetVirtualMachineInfoCollectionByHostComputerId(int hostComplianceComputerID);

        AlertInfoCollection GetAlertsByComputerIDs(int[] complianceComputerIDs);

        void ComplianceComputerChangeComputerTypeByComputerIDList(int[] complianceComputerIDs, int complianceComputerTypeID);

        VDICatalogCollection AccessedVDICatalogsGetByComplianceComputerID(int complianceComputerID);

        /// <summary>
        /// The assets covered by the contracts.
        /// </summary>
        AssetContractCollection AssetContractGetAllByManyContractID(int[] contractIDs);

        /// <summary>
        /// The payment schedules of the contracts that cover the assets.
        /// </summary>
        AssetContractPaymentScheduleCollection AssetContractPaymentScheduleGetAllByManyAssetID(int[] assetIDs);

        /// <summary>
        /// Takes the asset off the payment schedules of the contract.
        /// </summary>
        void AssetContractPaymentScheduleRemoveByAssetIDContractID(int assetID, int contractID);

        /// <summary>
        /// Takes the licence off the payment schedules of the contract.
        /// </summary>
        void SoftwareLicenseContractPaymentScheduleRemoveBySoftwareLicenseIDContractID(int softwareLicenseID, int contractID);

        /// <summary>
        /// Deletes the payment schedules with what is linked to them.
        /// </summary>
        void PaymentScheduleDeleteByManyPaymentScheduleID(int[] paymentScheduleIDs);

        /// <summary>
        /// Relates each purchase order line (the key) to the contract (the value).
        /// </summary>
        void PurchaseOrderDetailUpdateContract(Dictionary<int, int> contractIDsByPurchaseOrderDetailID);

        /// <summary>
        /// Unrelates each purchase order line (the key) from the contract (the value).
        /// </summary>
        void PurchaseOrderDetailRemoveContract(Dictionary<int, int> contractIDsByPurchaseOrderDetailID);

        /// <summary>
        /// dbo.PurchaseOrderDetailGetMany: the purchase order lines of the IDs.
        /// </summary>
        PurchaseOrderDetailCollection PurchaseOrderDetailGetMany(int[] purchaseOrderDetailIDs);

        /// <summary>
        /// dbo.PurchaseOrderGetMany: the purchase orders of the IDs.
        /// </summary>
        PurchaseOrderCollection PurchaseOrderGetMany(int[] purchaseOrderIDs);

        /// <summary>
        /// dbo.PurchaseOrderDetailDeleteMany: deletes the purchase order lines with their custom property values, alerts,
        /// entitlement transactions and recommendations, and unlinks their assets; with <paramref name="deleteEmptyPurchaseOrders"/>
        /// also the purchase orders left without lines.
        /// </summary>
        void PurchaseOrderDetailDeleteMany(int[] purchaseOrderDetailIDs, bool deleteEmptyPurchaseOrders);

        /// <summary>
        /// dbo.GetNextSequenceNumberForPurchaseOrderLine: the sequence number after the highest one of the order's lines.
        /// </summary>
        int GetNextSequenceNumberForPurchaseOrderLine(int purchaseOrderID);

        /// <summary>
        /// dbo.PurchaseOrderDetailAvailableEffectiveQuantity: the entitlements of the line (quantity times quantity per
        /// unit) that no accepted transaction has given a licence yet.
        /// </summary>
        int PurchaseOrderDetailAvailableEffectiveQuantity(int purchaseOrderDetailID);

        /// <summary>
        /// dbo.GetAlertsByPurchaseOrderDetailIDs: the alerts about the purchase order lines.
        /// </summary>
        AlertInfoCollection GetAlertsByPurchaseOrderDetailIDs(int[] purchaseOrderDetailIDs);

        /// <summary>
        /// dbo.EntitlementTransactionGetManyByPurchaseOrderDetailID: the entitlement transactions of the lines; with
        /// <paramref name="acceptedOnly"/> only the accepted ones.
        /// </summary>
        EntitlementTransactionCollection EntitlementTransactionGetManyByPurchaseOrderDetailID(int[] purchaseOrderDetailIDs, bool acceptedOnly);

        /// <summary>
        /// dbo.EntitlementTransactionGetAllByManyIDs: the entitlement transactions of the IDs.
        /// </summary>
        EntitlementTransactionCollection EntitlementTransactionGetAllByManyIDs(int[] entitlementTransactionIDs);

        /// <summary>
        /// dbo.SoftwareSkuGetAllByManyIDs: the SKUs of the IDs.
        /// </summary>
        SoftwareSkuCollection SoftwareSkuGetAllByManyIDs(int[] softwareSkuIDs);

        /// <summary>
        /// dbo.SoftwareLicenseGetAllByManySoftwareLicenseID: the licences of the IDs.
        /// </summary>
        SoftwareLicenseCollection SoftwareLicenseGetAllByManySoftwareLicenseID(int[] softwareLicenseIDs);

        /// <summary>
        /// dbo.SoftwareTitleLicenseGetByManySoftwareTitleIDs: the links of the titles to the licences that cover them.
        /// </summary>
        SoftwareTitleLicenseCollection SoftwareTitleLicenseGetByManySoftwareTitleIDs(int[] softwareTitleIDs);

        /// <summary>
        /// dbo.MSSelectPoolGetAllI18N: the Microsoft Select product pools.
        /// </summary>
        MSSelectPoolI18NCollection MSSelectPoolGetAllI18N();

        /// <summary>
        /// dbo.CurrencyRateInfoGetMany: the currency rates of the IDs.
        /// </summary>
        CurrencyRateInfoCollection CurrencyRateInfoGetMany(int[] currencyRateIDs, bool includeCurrency, bool includeInactive);

        /// <summary>
        /// dbo.ReCalculateSoftwareTitlesByUpDownGradeRights: the titles that the up- and downgrade rights of the licence
        /// (the last argument) reach, with the reason.
        /// </summary>
        SoftwareTitleInfoWithReasonCollection ReCalculateSoftwareTitlesByUpDownGradeRights(int softwareTitleID, bool downgradeOnly, int? softwareTitleProductID,
            bool includeVersions, bool includeEditions, int? versionID, bool greaterThanEqual, int? editionID, bool appTitle, string appVersion,
            bool upgrade, bool downgrade, System.DateTime? maintenanceEndDate, bool maintenanceNotProvided, int? tenantID, int softwareLicenseID);

        /// <summary>
        /// Creates an asset of the type for each of the computers that is no asset's inventory yet, linked to it.
        /// </summary>
        void ComplianceComputerCreateAssetByComputerIDs(int[] complianceComputerIDs, int assetTypeID, string createdBy, string updatedBy);

        /// <summary>
        /// The asset rows with the IDs.
        /// </summary>
        AssetCollection AssetGetMany(int[] assetIDs);

        /// <summary>
        /// Links the asset to the purchase order lines.
        /// </summary>
        void AssetPurchaseOrderLinkAnAssetToManyPOLines(int assetID, int[] purchaseOrderDetailIDs);

        /// <summary>
        /// Unlinks the asset from the purchase order lines.
        /// </summary>
        void AssetPurchaseOrderUnlinkAnAssetFromManyPOLines(int assetID, int[] purchaseOrderDetailIDs);

        /// <summary>
        /// Sets the asset compliance status of the computer from the changes of its inventory that wait for approval.
        /// </summary>
        void AssetUpdateComplianceStatusForComputerID(int complianceComputerID);

        /// <summary>
        /// Accepts all the changes of the computer's inventory that wait for approval.
        /// </summary>
        void AssetAcceptAllChangesByComputerID(int complianceComputerID);

        /// <summary>
        /// dbo.IsSingleCurrencyMode: whether the tenant works in one currency only.
        /// </summary>
        bool IsSingleCurrencyMode();

        /// <summary>
        /// dbo.CurrencyOrSnapshotIsInUsed: whether a price holds a rate of the currency, or of the snapshot.
        /// </summary>
        bool CurrencyOrSnapshotIsInUsed(int? currencyID, int? snapshotID);

        /// <summary>
        /// Whether the database serves several tenants.
        /// </summary>
        bool IsMultiTenantEnabled();

        /// <summary>
        /// Whether the report folder is private (restricted to the operator who made it).
        /// </summary>
        bool IsSearchFolderPrivate(int folderID);
    }
}
