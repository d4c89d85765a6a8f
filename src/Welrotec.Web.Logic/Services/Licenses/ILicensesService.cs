using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Data.ViewModels.Reports;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// The service is disposable; callers own its disposal. Several members declare default
    /// argument values. Those defaults apply only when a call is made through this interface type;
    /// a call made on the implementing class uses that class's own defaults.
    /// </summary>
    public interface ILicensesService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets all existing licenses, limited to those in the user's scope only.
        /// </summary>
        /// <returns>List of licenses in the user's scope.</returns>
        IEnumerable<LicenseListModel> GetAllLicenses();

        /// <summary>
        /// Gets an empty license form with viewmodel data.
        /// </summary>
        /// <returns>The empty license form viewmodel.</returns>
        LicenseEditModel GetEmptyLicenseForEdit(Int32 licenseTypeId);

        /// <summary>
        /// Gets the license edit form with all values filled in for editing and identifies the type of edit.
        /// </summary>
        /// <param name="licenseId">The id of the license to edit.</param>
        /// <returns>The license edit form viewmodel.</returns>
        LicenseEditModel GetLicenseForEdit(Int32 licenseId);

        /// <summary>
        /// This takes several license ids but returns one edit model, unlike GetLicenseForEdit,
        /// which maps one id to one model.
        /// </summary>
        LicenseEditModel GetLicensesForEdit(Int32[] licenseIds);

        /// <summary>
        /// Gets a list of available applications to assign to a license, also returning a summary of
        /// those applications currently assigned to that license.
        /// 
        /// If the user is editing an existing license, the user's proposed changes will be included in the summary.
        /// </summary>
        /// <param name="licenseId">The license the user is modifying, or null if creating a new one.</param>
        /// <param name="changes">The list of changes to the list of applications from the viewmodel page.</param>
        /// <returns>List of all available applications considered for assignment combined with the user's changes.</returns>
        IEnumerable<ApplicationListModel> GetApplications(Int32? licenseId, ListChanges<Int32, ApplicationListModel> changes);

        /// <summary>
        /// Gets a list of available manual applications to assign to a license, also returning a summary of
        /// those applications currently assigned to that license.
        /// If the user is editing an existing license, the user's proposed changes will be included in the summary.
        /// </summary>
        /// <param name="licenseId">The license the user is modifying, or null if creating a new one.</param>
        /// <param name="changes">The list of changes to the list of applications from the viewmodel page.</param>
        /// <returns>List of all available applications considered for assignment combined with the user's changes.</returns>
        IEnumerable<ApplicationListModel> GetManualApplications(Int32? licenseId, ListChanges<Int32, ApplicationListModel> changes);

        /// <summary>
        /// Gets list of license associated with the applications
        /// </summary>
        /// <param name="licenseId">The license the user is modifying, or null if creating a new one.</param>
        /// <param name="manualChanges">The list of changes to the list of applications from the viewmodel page.</param>
        /// <returns>List of all available applications considered for assignment combined with the user's changes.</returns>
        IEnumerable<AdditionalApplicationListModel> GetAdditionalApplications(Int32? licenseId, ListChanges<Int32, ApplicationListModel> manualChanges);

        /// <summary>
        /// Gets a list of license purchases and a summary of licenses being assigned to them.
        /// </summary>
        /// <param name="licenseId">The license the user is modifying, or null if creating a new one.</param>
        /// <param name="changes">The list of changes to the list of purchases from the viewmodel page.</param>
        /// <param name="showOnlyCurrentPurchases">Set this to true to show only current purchase orders.</param>
        /// <returns>List of all available purchases considered for assignment combined with the user's changes.</returns>
        IEnumerable<LicensePurchaseListModel> GetPurchases(int? licenseId, ListChanges<string, LicensePurchaseEditModel> changes, bool showOnlyCurrentPurchases = false);

        /// <summary>
        /// Gets all license purchase details and the number of licenses allocated against that purchase detail.
        /// </summary>
        /// <param name="purchaseIDs">The ids of the purchases.</param>
        /// <returns>List of all available purchase detail and licenses allocated against it.</returns>
        IEnumerable<LicensePurchaseListModel> GetPurchaseTransactionsForLicenseCreation(Int32[] purchaseIDs);

        /// <summary>
        /// Gets the User Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of User Consumptions from the viewmodel page.</param>
        /// <returns>The list of License User Consumption containing user details.</returns>
        IEnumerable<LicenseUserConsumptionListModel> GetUserConsumption(int? licenseId, ListChanges<int, LicenseUserConsumptionEditModel> changes);

        /// <summary>
        /// Gets the Computer Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of Computer Consumptions from the viewmodel page.</param>
        /// <returns>The list of License Computer Consumptions containing user details.</returns>
        IEnumerable<LicenseComputerConsumptionListModel> GetComputerConsumption(int? licenseId, ListChanges<string, LicenseComputerConsumptionEditModel> changes);

        /// <summary>
        /// Gets the PVU Computer Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of PVU Computer Consumptions from the viewmodel page.</param>
        /// <returns>The list of PVU Computer Consumptions containing user details.</returns>
        IEnumerable<LicenseComputerConsumptionListModel> GetPVUComputerConsumption(int? licenseId, ListChanges<string, LicenseComputerConsumptionEditModel> changes);
        /// <summary>
        /// Gets the CAL User Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of CAL User Consumptions from the viewmodel page.</param>
        /// <returns>The list of License CAL User Consumptions containing user details.</returns>
        IEnumerable<LicenseCALUserConsumptionListModel> GetCALUserConsumption(int? licenseId, ListChanges<string, LicenseCALUserConsumptionEditModel> changes);

        /// <summary>
        /// Gets the CAL Device Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of CAL Device Consumptions from the viewmodel page.</param>
        /// <returns>The list of License CAL Device Consumptions containing user details.</returns>
        IEnumerable<LicenseCALDeviceConsumptionListModel> GetCALDeviceConsumption(int? licenseId, ListChanges<string, LicenseCALDeviceConsumptionEditModel> changes);

        /// <summary>
        /// Gets the Database instance Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of Oracle instance Consumptions from the viewmodel page.</param>
        /// <returns>The list of Database Instance Consumptions containing user details.</returns>
        IEnumerable<LicenseOracleInstanceConsumptionListModel> GetOracleInstanceConsumption(int? licenseId, ListChanges<string, LicenseOracleInstanceConsumptionEditModel> changes);

        /// <summary>
        /// Gets the edit/create history for a given license.
        /// If null or new will return an empty list.
        /// </summary>
        /// <param name="licenseId">The id of the license to view history for, or null/new if creating a new one.</param>
        /// <returns>List of history audit changes.</returns>
        IEnumerable<LicenseHistoryListModel> GetHistory(int? licenseId);

        /// <summary>
        /// Gets the restriction details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of restrictions from the viewmodel page.</param>
        /// <returns>The list of License Restrictions containing user details.</returns>
        IEnumerable<RestrictionListModel> GetRestriction(int? licenseId, ListChanges<string> changes);

        /// <summary>
        /// Attempts to save the license - assumes validation has been performed and checks business rules.
        /// Will throw exceptions for any validation errors encountered during save.
        /// </summary>
        /// <param name="license">The license to save to the database.</param>
        void SaveLicense(LicenseEditModel license);

        /// <summary>
        /// Deletes multiple licenses from the system. Exceptions are thrown for any deletion errors encountered.
        /// </summary>
        /// <param name="licenseIds">The ids of the licenses to delete.</param>
        /// <returns>The count of deleted items.</returns>
        int DeleteLicenses(IEnumerable<int> licenseIds);

        /// <summary>
        /// Check whether the software license key is released or not
        /// </summary>
        /// <param name="licenseKeyId">License Key's Id</param>
        /// <param name="licenseId">License's Id</param>
        /// <returns>Returns TRUE if license key value is used
        /// else it returns FALSE.</returns>
        bool SoftwareLicenseKeyInUse(int licenseKeyId, int licenseId);

        /// <summary>
        /// Returns all available purchasing programs (ID, label) based on publisher.
        /// </summary>
        NameIDInfoI18NCollection GetPurchasingPrograms(string publisherName);

        /// <summary>
        /// Returns all available purchase types (ID, label) based on license type.
        /// </summary>
        /// <returns></returns>
        NameIDInfoI18NCollection GetAllPurchaseTypes();

        /// <summary>
        /// Returns all available license types (ID, label) with some ID exclusions.
        /// </summary>
        /// <returns></returns>
        NameIDInfoI18NCollection GetAllLicenseTypes();

        /// <summary>
        /// Sets up license creation model with the necessary options available.
        /// </summary>
        /// <param name="model">The license create model to set up.</param>
        /// <param name="addPurchaseOrders">If true, provide purchase orders for allocation. False if not.</param>
        void SetupCreateLicenseModel(LicenseCreateFromTemplateModel model, Int32? Id, bool addPurchaseOrders = true);

        /// <summary>
        /// Attempts to save the new license - which should have been generated through the license creation wizard. 
        /// This means there will be software applications associated with it.
        /// 
        /// Assumes validation has been performed and checks business rules.
        /// Will throw exceptions for any validation errors encountered during save.
        /// </summary>
        /// <param name="model">The license from the wizard to save to the database.</param>
        Int32 SaveNewLicense(LicenseCreateFromTemplateModel model);

        /// <summary>
        /// Configures a model for license editing. This assumes the model has already been filled out with data
        /// from the database. Takes into account software model rules as well, and will layer an interface on top
        /// of the view to appropriately remove fields and selections that are not applicable, else greyed out.
        /// </summary>
        /// <param name="model">The model to configure for editing.</param>
        void SetModelForEdit(LicenseEditModel model);

        /// <summary>
        /// Gets the User Consumption details to be changed in a license record.
        /// </summary>
        /// <param name="licenseId">The id of the license being modified.</param>
        /// <param name="changes">The list of changes to the list of User Consumptions from the viewmodel page.</param>
        /// <returns>The list of License User Consumption containing user details.</returns>
        IEnumerable<OracleUserConsumptionListModel> GetOracleUserApplicationConsumption(int? licenseId, ListChanges<int, OracleUserConsumptionEditModel> changes);

        /// <summary>
        /// Returns list of license model models based on parameters
        /// </summary>
        /// <param name="softwareTitleID">Software Title's Id for which license models needs to calculate</param>
        /// <param name="templateApplicationID">Template Application's Id for which license models needs to calculate</param>
        /// <param name="purchaseType">Selected Purchase Type  for which license models needs to calculate</param>
        /// <param name="purchaseProgram">Selected Purchase Program for which license models needs to calculate</param>
        /// <param name="maintenance">Boolean variable for showing maintenance</param>
        /// <param name="showRecommendedModels">Boolean variable for showing recommended models or all models</param>
        /// <param name="showAllBundlesModel">Boolean variable for showing all models and model attributes</param>
        /// <returns>List of models based on parameters</returns>
        IEnumerable<LicenseModelSelectionListModel> GetLicenseModel(int? softwareTitleID, int? templateApplicationID, int? purchaseType, int? purchaseProgram, int? maintenance, bool? showRecommendedModels, bool? showAllBundlesModel, string publisherName);

        /// <summary>
        /// Gets a list of all licenses with their total contract expiry date and max expired maintenance date
        /// Also include expired and purchase order expired license.
        /// </summary>
        /// <returns>List of licenses.</returns>
        IEnumerable<LicenseListModel> GetAllLicenseExpiry();

        /// <summary>
        /// Gets a list of all contracts and associated licenses with their contract expiry date and max expired maintenance date
        /// Also include expired and purchase order expired license.
        /// </summary>
        /// <returns>List of contracts and associated licenses.</returns>
        IEnumerable<LicenseListModel> GetAllContractsExpiry();

        /// <summary>
        /// Gets all the available software license exemption reasons
        /// </summary>
        /// <returns>list of all the available software license exemption reasons</returns>
        IEnumerable<SoftwareLicenseExemptionReasonInfo> GetAllSoftwareLicenseExemptionReasons();

        /// <summary>
        /// Gets the license key value(s) of a license depending on license key's allocation method
        /// </summary>
        /// <param name="licenseId">License's Id</param>
        /// <param name="licenseKeyAllocationMethod">License key's allocation method</param>
        /// <returns>List of License Key value with the Id</returns>
        IList<KeyValuePair<object, string>> GetLicenseKeysByLicense(int licenseId, int licenseKeyAllocationMethod);
        /// <summary>
        /// Save or update license key value(s) depend on license key's allocation method
        /// </summary>
        /// <param name="licenseKeyId">License key's Id</param>
        /// <param name="licenseKeyValue">License key's value</param>
        /// <param name="licenseId">License's Id</param>
        void SaveLicenseKey(int licenseKeyId, string licenseKeyValue, int licenseId);

        /// <summary>
        /// Check whether the software license exemption reason is released or not
        /// </summary>
        /// <param name="softwareLicenseExemptionReasonId">softwareLicenseExemptionReasonId</param>
        /// <returns>Returns TRUE if softwareLicenseExemptionReasonId is used
        /// else it returns FALSE.</returns>
        bool SoftwareLicenseExemptionReasonInUse(int softwareLicenseExemptionReasonId);

        /// <summary>
        /// Deletes the software license exemption reason.
        /// If the dependency exist this method will do nothing.
        /// </summary>
        void DeleteSoftwareLicenseExemptionReason(int softwareLicenseExemptionReasonId);

        /// <summary>
        /// Check whether the Software license value already exists for same license
        /// </summary>
        /// <param name="licenseId">licenseId</param>
        /// <param name="licenseKeyValue">licenseKeyValue</param>
        /// <returns>Returns TRUE if licenseKeyValue exists for the license
        /// else it returns FALSE.</returns>
        bool IsSoftwareLicenseKeyValueExists(int licenseId, string licenseKeyValue);

        /// <summary>
        /// Deletes the license key value.
        /// If the dependency exist this method will do nothing.
        /// </summary>
        void DeleteLicenseKey(int licenseKeyId, int licenseId);

        /// <summary>
        /// Searches the Software License Exemption Reason by Name
        /// </summary>
        /// <param name="softwareLicenseExemptionReasonName">softwareLicenseExemptionReasonName</param>
        ///<returns>Softwarelicenseexemptionreason record</returns>
        SoftwareLicenseExemptionReasonInfo GetSoftwareLicenseExemptionReasonByName(string softwareLicenseExemptionReasonName);

        /// <summary>
        /// Like GetSoftwareLicenseExemptionReasonByName, this works from a name rather than an id
        /// and returns a single record.
        /// </summary>
        SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonEnsureExists(string softwareLicenseExemptionReasonName);

        /// <summary>
        /// The renamed record is returned, so callers can take the updated values from the result
        /// rather than re-reading them.
        /// </summary>
        SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonRename(int softwareLicenseExemptionReasonId, string softwareLicenseExemptionReasonName);

        /// <summary>
        /// Metrics are fetched per license type, so the same name can appear under different types.
        /// </summary>
        IEnumerable<SoftwareLicenseMetricInfo> GetAllSoftwareLicenseMetric(int licenseTypeId);

        /// <summary>
        /// Unlike the exemption reason rename, this also needs the license type and returns
        /// nothing. Note the argument order: id, type, then name.
        /// </summary>
        void SoftwareLicenseMetricRename(int metricId, int licenseTypeId, string metricName);

        /// <summary>
        /// The result is nullable, so callers must handle the case where no metric id comes back.
        /// Here the name comes before the license type, which is the reverse of the rename method's
        /// order.
        /// </summary>
        int? SoftwareLicenseMetricEnsureExists(string metricName, int licenseTypeId);

        /// <summary>
        /// The result is negated: true means the name was not found. Only the name is checked, with
        /// no license type, unlike SoftwareLicenseMetricEnsureExists.
        /// </summary>
        bool IsSoftwareLicenseMetricNotExist(string metricName);

        /// <summary>
        /// This deletes by id alone; the license type is not supplied.
        /// </summary>
        void DeleteSoftwareLicenseMetricById(int metricId);

        /// <summary>
        /// The result is negated: true means the metric is not in use. Callers check this before
        /// calling DeleteSoftwareLicenseMetricById.
        /// </summary>
        bool CheckMetricTypeNotInUse(int metricId);

        /// <summary>
        /// Results are keyed by application id and cover licenses related to unlicensed installs.
        /// </summary>
        IEnumerable<UnlicensedInstallsRelatedLicenseListModel> GetUnlicensedInstallsRelatedLicenses(int applicationId);

        /// <summary>
        /// This is the counterpart of GetUnlicensedInstallsRelatedLicenses for unlicensed access,
        /// keyed by the same application id.
        /// </summary>
        IEnumerable<UnlicensedAccessRelatedLicenseListModel> GetUnlicensedAccessRelatedLicenses(int applicationId);

        /// <summary>
        /// Gets all licenses in breach.
        /// </summary>
        /// <returns>List of licenses in breach.</returns>
        IEnumerable<LicenseListModel> GetAllLicensesInBreach();

        /// <summary>
        /// Gets the software license definition based on the ID.
        /// </summary>
        /// <param name="softwareLicenseDefinitionID">The ID of the definition to find.</param>
        /// <returns>The software license definition if exists, a new one if not.</returns>
        SoftwareLicenseDefinition GetSoftwareLicenseDefinition(int softwareLicenseDefinitionID);


        /// <summary>
        /// Gets the software title.
        /// </summary>
        /// <param name="recognitionID">The recognition identifier.</param>
        /// <returns>Returns the Software Title.</returns>
        SoftwareTitle GetSoftwareTitle(string recognitionID);

        /// <summary>
        /// Gets the software license type by resource name.
        /// </summary>
        /// <param name="softwareLicenseTypeResourceName">Name of the software license type resource.</param>
        /// <returns>The software license type.</returns>
        SoftwareLicenseType GetSoftwareLicenseTypeByResourceName(string softwareLicenseTypeResourceName);

        /// <summary>
        /// Gets the contracts and related payment schedules.
        /// </summary>
        /// <param name="licenseId">The license id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns>The contracts and payment schedules.</returns>
        IEnumerable<ContractPaymentTreeListModel> GetContractsAndRelatedPaymentSchedules(int? licenseId, ListChanges<string, ContractPaymentTreeListModel> changes);

        /// <summary>
        /// Gets the related groups for the specified filter and license
        /// </summary>
        /// <param name="licenseId">Optional license ID. Will filter out the license if so</param>
        /// <param name="changes">The groups to filter on</param>
        /// <param name="groupLevel">The related group from which to query</param>
        /// <param name="groupExId">The specific group to query relations for</param>
        /// <returns>The related groups</returns>
        IEnumerable<LicensesGroupModel> GetRelatedGroups(int? licenseId, ListChanges<string, LicenseEnterpriseAssignmentEditModel> changes, int? groupLevel, int? groupExId);

        /// <summary>
        /// Gets the assignment history for a group and license
        /// </summary>
        /// <param name="licenseId">The optional license ID</param>
        /// <param name="groupExId">The group ID</param>
        /// <returns>The group</returns>
        IEnumerable<LicenseEnterpriseEntitlementHistory> GetGroupAssignmentHistory(int? licenseId, string groupExId);

        /// <summary>
        /// Gets the software license by ID
        /// </summary>
        /// <param name="licenseId">The optional license ID</param>
        /// <param name="changes">The changes to apply to the set of products</param>
        /// <returns>The software license products</returns>
        IEnumerable<SoftwareLicenseProductListModel> GetSoftwareLicenseProductsByLicenseID(int? licenseId, ListChanges<int, SoftwareLicenseProductChangesModel> changes);

        /// <summary>
        /// Gets the software license by ID
        /// </summary>
        /// <param name="licenseId">The optional license ID</param>
        /// <param name="changes">The changes to apply to the set of products</param>
        /// <param name="productIds">The product IDs</param>
        /// <returns>The product edit model</returns>
        SoftwareLicenseProductEditModel GetOnlySoftwareLicenseProductByLicenseID(int? licenseId, ListChanges<int, SoftwareLicenseProductChangesModel> changes, out int[] productIds);

        /// <summary>
        /// Gets the software license product edit model with associated structures based on license and product ID paramaters
        /// </summary>
        /// <param name="licenseId">The optional license ID</param>
        /// <param name="productId">The required product ID</param>
        /// <param name="changes">The changes to apply to the set of products</param>
        /// <returns>The mproduct edit model</returns>
        SoftwareLicenseProductEditModel GetSoftwareLicenseProductByID(int? licenseId, int productId, ListChanges<int, SoftwareLicenseProductChangesModel> changes);

        /// <summary>
        /// Gets the device device-license assignment analysis
        /// </summary>
        /// <param name="computerId">The computer</param>
        /// <returns>The collection of devices</returns>
        IEnumerable<DeviceLicenseAssignmentReasonModel> GetDeviceLicenseAssignmentAnalysis(int computerId);

        /// <summary>
        /// Gets the user license assignment analysis
        /// </summary>
        /// <param name="userId">The user</param>
        /// <returns>The collection of users</returns>
        IEnumerable<UserLicenseAssignmentReasonModel> GetUserLicenseAssignmentAnalysis(int userId);

        /// <summary>
        /// Gets the license assignment analysis
        /// </summary>
        /// <param name="licenseId">The license</param>
        /// <returns>The collection of licenses</returns>
        IEnumerable<LicenseAssignmentReasonModel> GetLicenseAssignmentAnalysis(int licenseId);

        /// <summary>
        /// Gets all license updates known to the system, respecting the user's access rights.
        /// </summary>
        /// <param name="showIgnoredChanges">A boolean indicating whether or not to return ignored changes.</param>
        /// <param name="showAcceptedChanges">A boolean indicating whether or not to return accepted changes.</param>
        /// <returns>A collection of license updates to display.</returns>
        IEnumerable<LicenseUpdatesListModel> GetAllLicenseUpdates(bool showIgnoredChanges, bool showAcceptedChanges);

        /// <summary>
        /// Accepts the updates for the selected licenses.
        /// </summary>
        /// <param name="ids">The license IDs for which to accept updates.</param>
        void AcceptUpdates(string[] ids);

        /// <summary>
        /// Ignores the updates for the selected licenses.
        /// </summary>
        /// <param name="ids">The license IDs for which to ignore updates.</param>
        void IgnoreUpdates(string[] ids);

        /// <summary>
        /// Recalculates the updates.
        /// </summary>
        /// <param name="ids">The license IDs for which to recalculate updates.</param>
        void RecalculateUpdates(string[] ids);

        /// <summary>
        /// Searches for licenses.
        /// </summary>
        /// <param name="searchText">Text to search on which license name.</param>
        /// <param name="licTypeId">Id of the license type to search under.</param>
        /// <returns>Return searched list containing ID, Name of license</returns>
        IEnumerable<LicenseSearchModel> SearchForLicenses(string searchText, Int32? licTypeId);

        /// <summary>
        /// Searches for licenses.
        /// </summary>
        /// <param name="searchText">Text to search on which license name.</param>
        /// <param name="licTypeId">Type of the license types to search under.</param>
        /// <returns>Return searched list containing ID, Name of license</returns>
        IEnumerable<LicenseSearchModel> SearchLicensesForUsers(string searchText, Int32? licTypeId);

        /// <summary>
        /// Searches for licenses.
        /// </summary>
        /// <param name="searchText">Text to search on which license name.</param>
        /// <param name="licTypeId">Type of the license types to search under.</param>
        /// <returns>Return searched list containing ID, Name of license</returns>
        IEnumerable<LicenseSearchModel> SearchLicensesForDevices(string searchText, Int32? licTypeId);

        /// <summary>
        /// Searches for licenses.
        /// </summary>
        /// <param name="searchText">Text to search on which license name.</param>
        /// <returns>Return searched list containing ID, Name of license and type</returns>
        IEnumerable<AssetsLicensesListModel> SearchLicensesForAssets(string searchText);

        /// <summary>
        /// Searches many licenses by many different license types.
        /// </summary>
        /// <param name="searchText">Free text search filter for license names.</param>
        /// <param name="searchParam">Key-Value pair list of license types, where the key is a license type id and the value is 0 or 1
        /// to indicate whether ot exclude or include that license type.</param>
        /// <returns>List of licenses found.</returns>
        IEnumerable<LicenseSearchModel> SearchForManyByTypes(string searchText, string searchParam);

        /// <summary>
        /// Searches for the license id.
        /// </summary>
        /// <param name="licenseId">License identifier.</param>
        /// <returns>License model, containing one license record</returns>
        LicenseListModel SearchLicenseForId(Int32 licenseId);

        /// <summary>
        /// Searches the licenses for allocations.
        /// </summary>
        /// <param name="searchText">The search text on which license name.</param>
        /// <param name="keys">The keys.</param>
        /// <param name="onlyRecommended">if set to <c>true</c> [only recommended].</param>
        /// <returns>A list of search query rows results</returns>
        IEnumerable<LicenseSearchModel> SearchLicensesForAllocations(string searchText, IEnumerable<Int32> keys, Boolean onlyRecommended);

        /// <summary>
        /// Searches for software targets (applications, products and licenses).
        /// </summary>
        /// <param name="searchText">Text to search on which application, product or license name.</param>
        /// <param name="includeApplications">Whether or not to include applications</param>
        /// <param name="includeProducts">Whether or not to include products</param>
        /// <param name="includeLicenses">Whether or not to include licenses</param>
        /// <param name="includeUnlicensed">Whether or not to include unlicensed</param>
        /// <returns>Return searched list containing ID, Name of applicaton, product and license and group them by iterm type</returns>
        LicenseSoftwareTargets SearchForSoftwareTargets(string searchText, Boolean includeApplications = true, Boolean includeProducts = true, Boolean includeLicenses = true, Boolean includeUnlicensed = false);

        /// <summary>
        /// Gets a list of all publishers and license compliance.
        /// </summary>
        /// <returns>List of publishers.</returns>
        IEnumerable<PublisherComplianceListModel> GetPublisherComplianceSummary(int? groupType = null, IEnumerable<string> groups = null);

        /// <summary>
        /// Gets a list of all products and license compliance.
        /// </summary>
        /// <returns>List of products.</returns>
        IEnumerable<ProductComplianceListModel> GetProductComplianceSummary(int? groupType = null, IEnumerable<string> groups = null);

        /// <summary>
        /// Gets a list of all licenses and license compliance.
        /// </summary>
        /// <returns>List of licenses.</returns>
        IEnumerable<LicenseComplianceListModel> GetLicenseComplianceSummary(int? groupType = null, IEnumerable<string> groups = null);

        /// <summary>
        /// Gets the licenses based on license type ID for filter.
        /// </summary>
        /// <param name="licenseTypeId">The license type ID.</param>
        /// <returns>A list of Application Licenses</returns>
        IEnumerable<ApplicationLicense> GetLicensesForFilter(int licenseTypeId);

        /// <summary>
        /// Gets all the licenses based for filter.        
        /// </summary>
        /// <returns>A list of Application Licenses</returns>
        IEnumerable<ApplicationLicense> GetAllLicensesForFilter();

        /// <summary>
        /// Attempts to save the license keys from an uploaded file - assumes validation has been performed and checks business rules.
        /// Will throw exceptions for any validation errors encountered during save.
        /// </summary>
        /// <returns>int</returns>
        /// <param name="fileStream">Stream of file</param>
        /// <param name="fileName">Name of file</param>
        /// <param name="softwareLicenseId">Software license id</param>
        int ImportLicenseKeysFile(System.IO.Stream fileStream, string fileName, int softwareLicenseId);

        /// <summary>
        /// The threshold is a plain int whose unit is set by the implementation. Callers must pass
        /// it in that unit.
        /// </summary>
        IEnumerable<LicenseExpiryListModel> GetLicensesAndMaintenanceExpiry(int thresholdval);
        /// <summary>
        /// The filter defaults to null when called through this interface, so a call with no
        /// argument passes null to the implementation.
        /// </summary>
        IEnumerable<LicenseAllocationListModel> GetLicensesAllocationAndExemption(FilterKeyValueSetCollection softwareFilter = null);

        /// <summary>
        /// Run the license allocation calculation in a transaction, and return the set of changes that would have been made.
        /// </summary>
        /// <param name="allocationModel">The allocation parameters for the calculation.</param>
        /// <returns>The changes that would be performed.</returns>
        ProcessLicenseAllocationResult CalculateAllocationChanges(ProcessLicenseAllocationInstallationModel allocationModel);

        /// <summary>
        /// Run the license allocation calculation then calculate the compliance, and return the results.
        /// This API will save the changes to the database.
        /// </summary>
        /// <param name="allocationModel">The allocation parameters for the calculation.</param>
        /// <returns>The information on the allocation and compliance calculation.</returns>
        ProcessLicenseAllocationResult ProcessAllocations(ProcessLicenseAllocationInstallationModel allocationModel);

        /// <summary>
        /// Gets the license using the license Id and also get purchase order detail using License Id and Purchase Order Detail Ids
        /// </summary>
        /// <param name="licenseId">License Id</param>
        /// <param name="purchaseOrderDetailIDs">Purchase Order Detail Ids</param>
        /// <returns>LicensePartialRenewalModel as per LicenseId and PurchaseOrderDetailIDs</returns>
        LicensePartialRenewalModel GetLicenseForRenewal(Int32 licenseId, Int32[] purchaseOrderDetailIDs);

        /// <summary>
        /// Gets the recommendations or candidate licenses to move/change the allocation.
        /// </summary>
        /// <param name="licenseId">The key/ID of the starting license to move FROM</param>
        ///  <param name="purchaseOrderDetailIDs">purchase Order Detail IDs</param>
        /// <returns>List of candidate licenses.</returns>
        IEnumerable<CandidateLicenseListModel> GetLicenseRecommendationsToMoveMaintenance(int licenseId, int[] purchaseOrderDetailIDs);

        /// <summary>
        /// Process LicensePartialRenewal and save calculated model as unsaved license
        /// </summary>
        /// <param name="model">LicensePartialRenewalModel as model</param>
        /// <returns>True as boolean value</returns>
        bool ProcessLicensePartialRenewal(LicensePartialRenewalModel model);

        /// <summary>
        /// Recalculate trasfer quantities for LicensePartialRenewal
        /// </summary>
        /// <param name="model">LicensePartialRenewalModel as model</param>
        /// <returns>LicensePartialRenewalModel as model</returns>
        LicensePartialRenewalModel RecalculateTransferQuantities(LicensePartialRenewalModel model);

        /// <summary>
        /// Searches for one license excluding current license.
        /// </summary>
        /// <param name="searchText">Free text search filter for license names.</param>
        /// <param name="currentLicenseId">Id of license to exclude in results</param>
        /// <returns>List of licenses found</returns>
        IEnumerable<LicenseSearchModel> SearchForOneExcludingCurrentLicense(string searchText, Int32 currentLicenseId);
        /// <summary>
        /// This returns applications, not licenses. Like SearchForManyByTypes, it takes its
        /// license-type selection as a single string parameter.
        /// </summary>
        IEnumerable<ApplicationSearchModel> GetApplicationsByLicenseTypes(string searchText, string searchParam);
    }
}
