/*
 * Declares the applications service, the widest contract in this layer. It covers free-text
 * searches that return small search models, list queries split by application state, and
 * edit-model loading for one application, several or none. It also covers queries for evidence,
 * licenses, editions and versions related to an application. Most related-item queries pair a
 * nullable application id with a ListChanges argument keyed by int, some with a typed change model
 * as a second type argument.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Data.ViewModels.Reports;
using System.Collections.Generic;
using ApplicationComputerListModel = Welrotec.Web.Data.ViewModels.ApplicationComputerListModel;

namespace Welrotec.Web.Logic.Services.Applications
{
    public interface IApplicationsService : ILogicService
    {
        IEnumerable<ApplicationSearchModel> SearchForApplications(string searchText);

        IEnumerable<ApplicationTemplateSearchModel> SearchForTemplateApplications(string searchText);

        IEnumerable<PublisherSearchModel> SearchForPublisher(string searchText);

        IEnumerable<LicensedPublisherSearchModel> SearchForLicensedPublisher(string searchText);

        IEnumerable<ProductSearchModel> SearchForProduct(string searchText);

        ApplicationsListModel SearchApplicationForId(int applicationid);

        IEnumerable<ApplicationsListModel> SearchForApplicationsInPublisher(string searchText, int? publisherId);

        IEnumerable<CALApplicationsListModel> SearchForCALApplications(string searchText);

        IEnumerable<UnlicensedInstallsList> GetUnlicensedInstalls();

        IEnumerable<UnlicensedAccessList> GetUnlicensedAccess();

        IEnumerable<ApplicationsListModel> GetAllApplications();

        bool AreAllApplicationsEditable(int[] ids);

        ApplicationEditModel GetApplicationForEdit(int applicationId);

        /// <summary>
        /// Differs from GetApplicationForEdit only by the plural and an int[] parameter; it returns
        /// a single ApplicationEditModel for several ids, so check which one a caller needs.
        /// </summary>
        ApplicationEditModel GetApplicationsForEdit(int[] ids);

        ApplicationEditModel GetEmptyApplicationForEdit();

        IEnumerable<ApplicationHistoryListModel> GetApplicationHistory(int? applicationId);

        void SaveApplication(ApplicationEditModel application);

        void DeleteApplication(int[] applicationIds);

        void SetupModelForEdit(ApplicationEditModel application);

        /// <summary>
        /// ApplicationComputerListModel binds to the Welrotec.Web.Data.ViewModels type through the
        /// alias in the using list, whatever the other imported namespaces contain.
        /// </summary>
        IEnumerable<ApplicationComputerListModel> GetRelatedComputers(int applicationId);

        IEnumerable<ApplicationContainersListModel> GetRelatedContainers(int applicationId);

        /// <summary>
        /// Unlike the other related-item queries it takes no application id; it receives the
        /// current license sequence plus a ListChanges of int and returns a license sequence.
        /// </summary>
        IEnumerable<ApplicationLicenseConsumptionListModel> GetRelatedLicenses(IEnumerable<ApplicationLicenseConsumptionListModel> licenses, ListChanges<int> changes);

        /// <summary>
        /// Publisher and product ids may be null; the caller passes the current edition order
        /// together with changes typed by ApplicationEditionChangesModel, and UpdateVersions below
        /// has the same shape for versions.
        /// </summary>
        IEnumerable<ApplicationEditionModel> UpdateEditions(int? publisherId, int? productId, IEnumerable<ApplicationEditionModel> currentEditionOrder, ListChanges<int, ApplicationEditionChangesModel> changes);

        IEnumerable<ApplicationVersionModel> UpdateVersions(int? publisherId, int? productId, IEnumerable<ApplicationVersionModel> currentVersionOrder, ListChanges<int, ApplicationVersionChangesModel> changes);

        IEnumerable<ApplicationEvidenceInstallerListModel> GetRelatedInstallerEvidences(int? applicationId, ListChanges<int> changes);

        IEnumerable<ApplicationEvidenceAccessListModel> GetRelatedAccessEvidences(int? applicationId, ListChanges<int> changes);

        void ChangeStatus(int statusId, int[] applicationIds);

        IEnumerable<ApplicationsListModel> GetUnmanagedApplications();

        IEnumerable<ApplicationsListModel> GetManagedApplications();

        IEnumerable<InstalledApplicationsListModel> GetInstalledApplications();

        IEnumerable<ApplicationsListModel> GetDeferredApplications();

        IEnumerable<ApplicationsListModel> GetIgnoredApplications();

        IEnumerable<ApplicationsListModel> GetLocalApplications();

        /// <summary>
        /// File and suite evidence queries use ListChanges with a typed change model, while
        /// installer, access and WMI evidence use a plain ListChanges of int.
        /// </summary>
        IEnumerable<ApplicationEvidenceFileListModel> GetRelatedFileEvidence(int? applicationId, ListChanges<int, ApplicationFileEvidenceChangesModel> changes);

        IEnumerable<ApplicationEvidenceWMIListModel> GetRelatedWMIEvidence(int? applicationId, ListChanges<int> changes);

        IEnumerable<ApplicationEvidenceSuiteListModel> GetRelatedSuiteEvidence(int? id, ListChanges<int, ApplicationSuiteEvidenceChangesModel> changes);

        IEnumerable<SuiteSearchModel> SearchSuiteEvidence(string searchText, string searchParam);

        IEnumerable<ApplicationEvidenceSuiteMemberListModel> GetRelatedSuiteMemberEvidence(int? id, ListChanges<int, ApplicationSuiteEvidenceChangesModel> changes);

        IEnumerable<SuiteSearchModel> SearchSuiteMemberEvidence(string searchText, string searchParam);

        IEnumerable<ApplicationPublisher> GetPublishersForFilter();

        /// <summary>
        /// Returns Product items for one publisher id; the overload further down takes a search
        /// text before the publisher id.
        /// </summary>
        IEnumerable<Product> GetApplicationsForFilter(int publisherId);

        IEnumerable<ApplicationVersion> GetApplicationVersionsForFilter(int productId);

        IEnumerable<ApplicationEdition> GetApplicationEditionsForFilter(int productId);

        /// <summary>
        /// Overload of the method above that takes several product ids at once; both return
        /// ApplicationEdition items.
        /// </summary>
        IEnumerable<ApplicationEdition> GetApplicationEditionsForFilter(int[] productId);

        IEnumerable<ApplicationEditionName> GetApplicationEditionsNameForFilter(string productName);

        /// <summary>
        /// The check receives every part of the application, its applicationID and
        /// operatorManageStateID, so callers must supply each of them and not just the name.
        /// </summary>
        bool IsApplicationNameExists(string applicationName, int applicationID, string publisher, string product, string version, string edition, int operatorManageStateID);

        int GetMatchingProductIDForPublisherAndProduct(int publisherId, int productId);

        IEnumerable<ApplicationPublisher> GetApplicationPublisherForProduct(int productId);

        IEnumerable<OverlappingApplicationsListModel> GetOverlappingApplications(int id);

        void UnassignInstallerEvidence(int applicationId, int[] evidenceIds);

        IEnumerable<Product> GetApplicationsForFilter(string searchText, int publisherId);

        IEnumerable<ProductByLicense> GetApplicationsForFilterByLicenseId(int licenseId);

        IEnumerable<InstalledApplicationsByPublisher> GetInstalledApplicationsByPublisher(string searchText, int publisherId);

        /// <summary>
        /// The SoftwareTitleID parameter here and on GetSoftwareTitleRemovedby starts with a
        /// capital letter, and named arguments must use that exact spelling.
        /// </summary>
        IEnumerable<ApplicationSoftwareTitleRemovesListModel> GetSoftwareTitleRemoves(int SoftwareTitleID);

        IEnumerable<ApplicationSoftwareTitleRemovedbyListModel> GetSoftwareTitleRemovedby(int SoftwareTitleID);
    }
}
