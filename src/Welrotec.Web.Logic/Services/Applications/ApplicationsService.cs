using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using DevExpress.Xpo;
using Autofac.Integration.Mvc;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.LicenseManagement;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Logic.Persistence;
using System.Linq.Expressions;
using System.Data;
using DevExpress.Data.Filtering;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Data.API;
using System.Runtime.CompilerServices;
using Welrotec.Web.Data.ViewModels.Reports;

namespace Welrotec.Web.Logic.Services.Applications
{
    /// <summary>
    /// Service for managing applications
    /// </summary>
    public class ApplicationsService : LogicServiceBase<IApplicationsService>, IApplicationsService
    {
        private readonly ApplicationEditPersistenceStrategy applicationEditPersistenceStrategy;
        private readonly ISystemSettingsService m_systemSettings;

        /// <summary>
        /// Initialises a new instance of the <see cref="ApplicationsService"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        /// <param name="applicationEditPersistenceStrategy">The application edit persistence strategy.</param>
        /// <param name="systemSettings">Data for the systemSettings</param>
        public ApplicationsService(IComplianceDatabaseLayer databaseLayer, ApplicationEditPersistenceStrategy applicationEditPersistenceStrategy, ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            // Both dependencies are required, and Ensure rejects null before any field is
            // assigned.
            Ensure.ArgumentNotNull("persistence", applicationEditPersistenceStrategy);
            Ensure.ArgumentNotNull("system settings", systemSettings);

            this.applicationEditPersistenceStrategy = applicationEditPersistenceStrategy;
            m_systemSettings = systemSettings;
        }

        /// <summary>
        /// Get matched applications.
        /// </summary>
        /// <param name="searchText">Text to search for in application name, publisher and product.</param>
        /// <returns>All matching application</returns>
        public IEnumerable<ApplicationSearchModel> SearchForApplications(string searchText)
        {
            IQueryable<ApplicationSearchModel> query = Session.Query<ApplicationSearchModel>();
            // Filtering by searchText is applied by SearchQueryable over the deferred session
            // query.
            return new SearchQueryable<ApplicationSearchModel>(query, searchText);
        }

        /// <summary>
        /// Get matched  applications.
        /// </summary>
        /// <param name="searchText">Text to search for in application name, publisher and product.</param>
        /// <returns>All matching application</returns>
        public IEnumerable<ApplicationTemplateSearchModel> SearchForTemplateApplications(string searchText)
        {
            // Template applications come from the legacy compliance core, not from the XPO
            // session.
            IComplianceCore galveTix8 = CreateLegacyLogic();
            // The explicit cast throws InvalidCastException if TemplateApplicationGetAll returns
            // any other data source type.
            var query = Conversion.Defer(() =>
                       ((GalveTix.Database.API.GenericDataSource<TemplateApplicationCollection>)galveTix8.TemplateApplicationGetAll(searchText)).Items);
            // Null strings become empty strings. The key joins the two ids with a slash, so
            // SoftwareTitleID 12 and TemplateApplicationID 7 give "12/7". Evidence maps as
            // follows: both kinds give FullDetection, access only gives AccessOnly, install only
            // gives InstallOnly, and neither gives None.
            var appQuery = query.Select(app => new ApplicationTemplateSearchModel
            {
                ApplicationSearchModelKey = app.SoftwareTitleID.ToString() + '/' + app.TemplateApplicationID.ToString(),
                SoftwareTitleID = app.SoftwareTitleID,
                Publisher = app.Publisher ?? string.Empty,
                Product = app.Product ?? string.Empty,
                Version = app.Version ?? string.Empty,
                Edition = app.Edition ?? string.Empty,
                Licensed = app.IsLicensedNullable,
                HasInstalls = app.HasInstallsNullable,
                TemplateApplicationID = app.TemplateApplicationID,
                Name = app.FullName ?? string.Empty,
                Classification = app.ClassificationDefaultValue ?? string.Empty,
                Category = app.Category ?? string.Empty,
                WelrotecID = app.WelrotecID ?? string.Empty,
                IsLocked = app.IsLocked,
                Suite = app.IsSoftwareSuite,
                Usage = app.UsedCount,
                Status = app.Status ?? string.Empty,
                Source = (CustomSource)app.UpdatedByARL,
                EvidenceCapability =app.HasAccessEvidence && app.HasInstallEvidence ? EvidenceCapability.FullDetection : app.HasAccessEvidence ? EvidenceCapability.AccessOnly : app.HasInstallEvidence ? EvidenceCapability.InstallOnly : EvidenceCapability.None
            });
            // The search text was handed to TemplateApplicationGetAll above, so this wrapper
            // receives false instead of the text.
            return new SearchQueryable<ApplicationTemplateSearchModel>(appQuery, false);
        }

        /// <summary>
        /// Get all of the matched publishers in a search query.
        /// </summary>
        /// <param name="searchText">The text used in the search query.</param>
        /// <returns>Collection of matching publisher.</returns>
        public IEnumerable<PublisherSearchModel> SearchForPublisher(string searchText)
        {
            // Publisher and PublisherName both carry the publisher's name.
            var query = from publisher in Session.Query<SoftwareTitlePublisher>()
                        select new PublisherSearchModel
                        {
                            SoftwareTitlePublisherID = publisher.SoftwareTitlePublisherID,
                            Publisher = publisher.PublisherName,
                            IsLocal = publisher.IsLocal,
                            PublisherName = publisher.PublisherName
                        };
            return new SearchQueryable<PublisherSearchModel>(query, searchText);
        }

        /// <summary>
        /// Get all of the matched publishers in a search query.
        /// </summary>
        /// <param name="searchText">The text used in the search query.</param>
        /// <returns>Collection of matching publisher.</returns>
        public IEnumerable<LicensedPublisherSearchModel> SearchForLicensedPublisher(string searchText)
        {
            var query = from publisher in Session.Query<SoftwareTitlePublisher>()
                        select new LicensedPublisherSearchModel
                        {
                            PublisherID = publisher.SoftwareTitlePublisherID,
                            Publisher = publisher.PublisherName
                        };
            return new SearchQueryable<LicensedPublisherSearchModel>(query, searchText);
        }

        /// <summary>
        /// Get matched products.
        /// </summary>
        /// <param name="searchText">Text to search for in the products.</param>
        /// <returns>All matching products.</returns>
        public IEnumerable<ProductSearchModel> SearchForProduct(string searchText)
        {
            var query = from product in Session.Query<SoftwareTitleProductInfo>()
                        select new ProductSearchModel
                        {
                            SoftwareTitleProductID = product.SoftwareTitleProductID,
                            Product = product.ProductName,
                            Publisher = product.PublisherName,
                            IsLocal = product.IsLocal
                        };
            return new SearchQueryable<ProductSearchModel>(query, searchText);
        }

        /// <summary>
        /// Get all of the applications in a search query.
        /// </summary>
        /// <param name="searchText">The text used in the finding production applications.</param>
        /// <param name="publisherId">publisher id.</param>
        /// <returns>Collection of ApplicationSearchModel.</returns>
        public IEnumerable<Product> GetApplicationsForFilter(string searchText, int publisherId)
        {
            // A publisherId of 0 means no publisher filter, so all products are searched.
            if (publisherId == 0)
            {
                var query = Session.Query<Product>();
                return new SearchQueryable<Product>(query, searchText);
            }
            else
            {
                var query = Session.Query<Product>().Where(pd => pd.PublisherId == publisherId);
                return new SearchQueryable<Product>(query, searchText);
            }
        }

        /// <summary>
        /// Gets the product by licenseId
        /// </summary>
        /// <param name="licenseId">License Id</param>
        /// <returns>Products by LicenseId</returns>
        public IEnumerable<ProductByLicense> GetApplicationsForFilterByLicenseId(int licenseId)
        {
            var query = Session.Query<ProductByLicense>().Where(pd => pd.SoftwareLicenseID == licenseId);
            return new SearchQueryable<ProductByLicense>(query, false);
        }

        /// <summary>
        /// Get all of the installed applications, if any.
        /// </summary>
        /// <param name="searchText">The text used in the finding production applications.</param>
        /// <param name="publisherId">publisher id.</param>
        /// <returns>Collection of Installed application.</returns>
        public IEnumerable<InstalledApplicationsByPublisher> GetInstalledApplicationsByPublisher(string searchText, int publisherId)
        {
            // A publisherId of 0 means no publisher filter, so installs for every publisher are
            // searched.
            if (publisherId == 0)
            {
                var query = Session.Query<InstalledApplicationsByPublisher>();
                return new SearchQueryable<InstalledApplicationsByPublisher>(query, searchText);
            }
            else
            {
                var query = Session.Query<InstalledApplicationsByPublisher>().Where(pd => pd.SoftwareTitlePublisherID == publisherId);
                return new SearchQueryable<InstalledApplicationsByPublisher>(query, searchText);
            }
        }

        /// <summary>
        /// Gets the application detail.
        /// </summary>
        /// <param name="applicationid">The application id</param>
        /// <returns>the application</returns>
        public ApplicationsListModel SearchApplicationForId(int applicationid)
        {
            // Returns null when no application has this id.
            var query = Session.Query<ApplicationsListModel>().Where(application => application.SoftwareTitleID == applicationid).FirstOrDefault();
            return query;
        }

        /// <summary>
        /// Gets the specified applications
        /// </summary>
        /// <param name="searchText">The text used in the search query.</param>
        /// <param name="publisherId">publisher id.</param>
        /// <returns>Collection of ApplicationsListModel.</returns>
        public IEnumerable<ApplicationsListModel> SearchForApplicationsInPublisher(string searchText, int? publisherId)
        {
            // A null or unknown publisherId leaves the list unfiltered. Otherwise the filter
            // matches on publisher name, so any application whose publisher has the same name is
            // included.
            SoftwareTitlePublisher softwareTitlePublisher = null;
            if (publisherId != null)
            {
                softwareTitlePublisher = Session.Query<SoftwareTitlePublisher>().Where(x => x.SoftwareTitlePublisherID == publisherId.Value).FirstOrDefault();
            }

            var query = (softwareTitlePublisher != null ? Session.Query<ApplicationsListModel>().Where(x => x.Publisher == softwareTitlePublisher.PublisherName)
                                                             : Session.Query<ApplicationsListModel>());

            return new SearchQueryable<ApplicationsListModel>(query, searchText);
        }

        /// <summary>
        /// Gets the CAL applications
        /// </summary>
        /// <param name="searchText">The text used in the search query.</param>
        /// <returns>Collection of CALApplicationsListModel.</returns>
        public IEnumerable<CALApplicationsListModel> SearchForCALApplications(string searchText)
        {
            var query = Session.Query<CALApplicationsListModel>();
            return new SearchQueryable<CALApplicationsListModel>(query, searchText);
        }

        /// <summary>
        /// Retrieves unlicensed install data from the database.
        /// </summary>
        /// <returns>unlicensed install model.</returns>
        public IEnumerable<UnlicensedInstallsList> GetUnlicensedInstalls()
        {
            IQueryable<UnlicensedInstallsList> query = Session.Query<UnlicensedInstallsList>();
            return query;
        }

        /// <summary>
        /// Retrieves unlicensed access data from the database.
        /// </summary>
        /// <returns>unlicensed access model.</returns>
        public IEnumerable<UnlicensedAccessList> GetUnlicensedAccess()
        {
            IQueryable<UnlicensedAccessList> query = Session.Query<UnlicensedAccessList>();
            return query;
        }

        /// <summary>
        /// Retrieves all applications.
        /// </summary>
        /// <returns>list of applications.</returns>
        public IEnumerable<ApplicationsListModel> GetAllApplications()
        {
            // The delegate supplies the ApplicationEx custom property definitions for the query.
            var items = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx));
            return items;
        }

        /// <summary>
        /// Determines whether all applications are editable
        /// </summary>
        /// <param name="ids">Ids to check</param>
        /// <returns>True if all editable</returns>
        public bool AreAllApplicationsEditable(int[] ids)
        {
            // When HasFNMSProductAppRatLicenseOnly is false, every application counts as editable
            // and no query is run.
            if (!License.CurrentLicense.HasFNMSProductAppRatLicenseOnly())
            {
                return true;
            }

            // Every id must be among the accessible applications. An empty array gives 0 == 0 and
            // returns true. Duplicate ids match only once, so {5, 5} with 5 accessible compares 1
            // with 2 and returns false.
            var editionableApplications = GetAccessibleApplications().Where(application => ids.Contains(application.SoftwareTitleID));
            return editionableApplications.Count() == ids.Count();
        }
        #region Update/Add an individual or many multiple applications.

        //This region contains the class's editing and deletion functions, and related helper methods.

        /// <summary>
        /// Gets a application for editing based on its id
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <returns>Model for edit page</returns>
        public ApplicationEditModel GetApplicationForEdit(int applicationId)
        {
            var application = applicationEditPersistenceStrategy.Load(applicationId);
            return application;
        }

        /// <summary>
        /// Gets the applications for editing.
        /// </summary>
        /// <param name="applicationIds">The application ids.</param>
        /// <returns>
        /// Model for edit page
        /// </returns>
        public ApplicationEditModel GetApplicationsForEdit(int[] applicationIds)
        {
            var application = applicationEditPersistenceStrategy.LoadMultiple(applicationIds);
            return application;
        }

        /// <summary>
        /// Gets a new, empty instance
        /// </summary>
        /// <returns>application model with empty values</returns>
        public ApplicationEditModel GetEmptyApplicationForEdit()
        {
            var application = applicationEditPersistenceStrategy.LoadEmpty();
            return application;
        }

        /// <summary>
        /// get the application history;
        /// </summary>
        /// <param name="applicationId">Id of the application</param>
        /// <returns>History</returns>
        public IEnumerable<ApplicationHistoryListModel> GetApplicationHistory(int? applicationId)
        {
            return Session.GetHistoryModel<ApplicationHistoryListModel>(h => h.SoftwareTitleID == applicationId);
        }

        /// <summary>
        /// Saves an application
        /// </summary>
        /// <param name="application">Details of the application to save</param>
        public void SaveApplication(ApplicationEditModel application)
        {
            // A null model is ignored rather than rejected.
            if (application == null)
                return;

            applicationEditPersistenceStrategy.Save(application);
        }

        /// <summary>
        /// Deletes an application
        /// </summary>
        /// <param name="applicationIds">The ids of the application to delete</param>
        public void DeleteApplication(int[] applicationIds)
        {
            applicationEditPersistenceStrategy.DeleteMultiple(applicationIds);
        }

        /// <summary>
        /// Set up the model for an asynchronous call
        /// </summary>
        /// <param name="application">Model</param>
        public void SetupModelForEdit(ApplicationEditModel application)
        {
            applicationEditPersistenceStrategy.RefreshModel(application);
        }

        /// <summary>
        /// Gets the related Computer List
        /// </summary>
        /// <param name="applicationId">Application id</param>
        /// <returns>List of Related Computer</returns>
        public IEnumerable<ApplicationComputerListModel> GetRelatedComputers(int applicationId)
        {
            var relatedComputer = Session.Query<ApplicationComputerListModel>().Where(ap => ap.SoftwareTitleID == applicationId);
            return relatedComputer;
        }

        /// <summary>
        /// Gets the list of related containers based on the application id.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>List of related containers</returns>
        public IEnumerable<ApplicationContainersListModel> GetRelatedContainers(int applicationId)
        {
            var relatedContainer = Session.Query<ApplicationContainersListModel>().Where(ap => ap.SoftwareTitleID == applicationId);
            return relatedContainer;
        }

        /// <summary>
        /// Gets the list of related licenses.
        /// </summary>
        /// <param name="licenses">The list of licenses already retrieved.</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>The list of licenses.</returns>
        public IEnumerable<ApplicationLicenseConsumptionListModel> GetRelatedLicenses(IEnumerable<ApplicationLicenseConsumptionListModel> licenses, ListChanges<int> changes)
        {
            return applicationEditPersistenceStrategy.GetRelatedLicenses(licenses, changes);
        }

        /// <summary>
        /// Updates the edition order.
        /// </summary>
        /// <param name="publisherId">The publisher id.</param>
        /// <param name="productId">The product id.</param>
        /// <param name="currentEditionOrder">The edition order coming from the client.</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>Returns the updated edition list.</returns>
        public IEnumerable<ApplicationEditionModel> UpdateEditions(int? publisherId, int? productId, IEnumerable<ApplicationEditionModel> currentEditionOrder, ListChanges<int, ApplicationEditionChangesModel> changes)
        {
            return applicationEditPersistenceStrategy.UpdateEditions(publisherId, productId, currentEditionOrder, changes);
        }

        /// <summary>
        /// Updates the version order.
        /// </summary>
        /// <param name="publisherId">The publisher id.</param>
        /// <param name="productId">The product id.</param>
        /// <param name="currentVersionOrder">The version order coming from the client.</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>Returns the updated version list.</returns>
        public IEnumerable<ApplicationVersionModel> UpdateVersions(int? publisherId, int? productId, IEnumerable<ApplicationVersionModel> currentVersionOrder, ListChanges<int, ApplicationVersionChangesModel> changes)
        {
            return applicationEditPersistenceStrategy.UpdateVersions(publisherId, productId, currentVersionOrder, changes);
        }

        /// <summary>
        /// Get list of Installer Evidences
        /// </summary>
        /// <param name="applicationId">Application Id</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of install evidences</returns>
        public IEnumerable<ApplicationEvidenceInstallerListModel> GetRelatedInstallerEvidences(int? applicationId, ListChanges<int> changes)
        {
            // This call comes before Query, so the query is built against the per-application
            // function. In that function, {0} takes applicationId and @Changes takes the
            // client-side changes.
            Session.SetChangesTableFunction<ApplicationEvidenceInstallerListModel, int>("dbo.Grid_ApplicationInstallerEvidenceListModelByApplication({0}, @Changes)", changes, applicationId);
            var relatedInstallerEvidence = Session.Query<ApplicationEvidenceInstallerListModel>();
            return relatedInstallerEvidence;
        }

        /// <summary>
        /// Get list of Access Evidences
        /// </summary>
        /// <param name="applicationId">Application Id</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of access evidences</returns>
        public IEnumerable<ApplicationEvidenceAccessListModel> GetRelatedAccessEvidences(int? applicationId, ListChanges<int> changes)
        {
            // Same ordering as for installer evidence: the function is set before the query is
            // built.
            Session.SetChangesTableFunction<ApplicationEvidenceAccessListModel, int>("dbo.Grid_ApplicationAccessEvidenceListModelByApplication({0}, @Changes)", changes, applicationId);
            var relatedAccessEvidence = Session.Query<ApplicationEvidenceAccessListModel>();
            return relatedAccessEvidence;
        }

        /// <summary>
        /// Gets the file evidence belonging to the application
        /// </summary>
        /// <param name="applicationId">Id of application</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of file evidences filtered by application</returns>
        public IEnumerable<ApplicationEvidenceFileListModel> GetRelatedFileEvidence(int? applicationId, ListChanges<int, ApplicationFileEvidenceChangesModel> changes)
        {
            // Same ordering as for installer evidence, here with file evidence change details.
            Session.SetChangesTableFunction<ApplicationEvidenceFileListModel, int, ApplicationFileEvidenceChangesModel>("dbo.Grid_ApplicationFileEvidenceListModelByApplication({0}, @Changes)", changes, applicationId);
            var relatedFileEvidence = Session.Query<ApplicationEvidenceFileListModel>();
            return relatedFileEvidence;
        }


        /// <summary>
        /// Update the application state to the selected state
        /// </summary>
        /// <param name="statusId">status id to be updated</param>
        /// <param name="applicationIds">array of application ids to be updated</param>
        public void ChangeStatus(int statusId, int[] applicationIds)
        {
            // An empty array returns before any legacy logic object is created. A null array
            // throws NullReferenceException.
            if (applicationIds.Length == 0)
            {
                return;
            }

            IComplianceCore galveTix8 = CreateLegacyLogic();

            galveTix8.SoftwareTitleSetActionOnManySoftwareTitleIDs(applicationIds, statusId);
        }
        #endregion Update/Add an individual or many multiple applications.

        /// <summary>
        /// Retrieves all unmanaged applications
        /// </summary>
        /// <returns>All unmanaged applications.</returns>
        public IEnumerable<ApplicationsListModel> GetUnmanagedApplications()
        {
            // Unmanaged means Discovered or Read status, and only applications with at least one
            // install are included.
            var items = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx))
                .Where(
                    application =>
                        (application.Status == (int)OperatorManageStates.Discovered || application.Status == (int)OperatorManageStates.Read) &&
                        application.HasInstalls);
            return items;
        }

        /// <summary>
        /// Retrieves all managed applications
        /// </summary>
        /// <returns>All managed applications.</returns>
        public IEnumerable<ApplicationsListModel> GetManagedApplications()
        {
            // Managed means UserManaged or Deployed status, whether or not the application has
            // installs.
            var items = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx))
                .Where(
                    application =>
                        application.Status == (int)OperatorManageStates.UserManaged ||
                        application.Status == (int)OperatorManageStates.Deployed);
            return items;
        }

        /// <summary>
        /// Gets all installed applications.
        /// </summary>
        /// <returns>Retrieve installed applications for grid</returns>
        public IEnumerable<InstalledApplicationsListModel> GetInstalledApplications()
        {
            // The EOSL availability flag from the current licence fills {0}. The override is set
            // before the query is built.
            Session.OverrideTableName<InstalledApplicationsListModel>("dbo.Grid_InstalledApplicationsListModel({0})", License.CurrentLicense.EOSLData.Available);
            var items = Session.QueryCustom<InstalledApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx)).Where(
                    application =>
                        application.HasInstalls);
            return items;
        }

        /// <summary>
        /// Retrieves all deferred applications
        /// </summary>
        /// <returns>All deferred applications.</returns>
        public IEnumerable<ApplicationsListModel> GetDeferredApplications()
        {
            var items = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx))
                .Where(
                    application =>
                        application.Status == (int)OperatorManageStates.Deferred);
            return items;
        }

        /// <summary>
        /// Retrieves all ignored applications
        /// </summary>
        /// <returns>All ignored applications.</returns>
        public IEnumerable<ApplicationsListModel> GetIgnoredApplications()
        {
            // Unlike the other status lists, this one goes through GetAccessibleApplications.
            // Under the app-rat-only licence it therefore shows only local or installed
            // applications.
            var items = GetAccessibleApplications()
                .Where(
                    application =>
                        application.Status == (int)OperatorManageStates.Excluded);
            return items;
        }

        /// <summary>
        /// Retrieves all local applications
        /// </summary>
        /// <returns>All local applications.</returns>
        public IEnumerable<ApplicationsListModel> GetLocalApplications()
        {
            var items = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyObject.ApplicationEx))
                .Where(
                    application =>
                        application.CustomSource == CustomSource.Local);
            return items;
        }

        /// <summary>
        /// Get list of WMI Evidences
        /// </summary>
        /// <param name="applicationId">Application Id</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of WMI evidences</returns>
        public IEnumerable<ApplicationEvidenceWMIListModel> GetRelatedWMIEvidence(int? applicationId, ListChanges<int> changes)
        {
            // Same ordering as for installer evidence: the function is set before the query is
            // built.
            Session.SetChangesTableFunction<ApplicationEvidenceWMIListModel, int>("dbo.Grid_ApplicationWMIEvidenceListModelByApplication({0}, @Changes)", changes, applicationId);
            var relatedWMIEvidence = Session.Query<ApplicationEvidenceWMIListModel>();
            return relatedWMIEvidence;
        }

        /// <summary>
        /// Gets the suite evidence belonging to the application
        /// </summary>
        /// <param name="applicationId">Id of the application</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of suite evidences filtered by application</returns>
        public IEnumerable<ApplicationEvidenceSuiteListModel> GetRelatedSuiteEvidence(int? applicationId, ListChanges<int, ApplicationSuiteEvidenceChangesModel> changes)
        {
            // Same ordering as for installer evidence, here with suite evidence change details.
            Session.SetChangesTableFunction<ApplicationEvidenceSuiteListModel, int, ApplicationSuiteEvidenceChangesModel>("dbo.Grid_ApplicationSuiteEvidenceListModelByApplication({0}, @Changes)", changes, applicationId);
            var relatedSuiteEvidence = Session.Query<ApplicationEvidenceSuiteListModel>();

            return relatedSuiteEvidence;
        }

        /// <summary>
        /// Searching function for the suite model
        /// </summary>
        /// <param name="searchText">The text used in the search query</param>
        /// <param name="searchParam">The selected app ids that will be filtered out.</param>
        /// <returns>Suite evidences containing the used query.</returns>
        public IEnumerable<SuiteSearchModel> SearchSuiteEvidence(string searchText, string searchParam)
        {
            // searchParam is a comma-separated id list, and a null value throws
            // NullReferenceException. For example, "3,8" excludes applications 3 and 8. Suites are
            // always excluded as well.
            var softwareTitleIds = searchParam.Split(',');
            var applicationIds = softwareTitleIds.Select(x => Conversion.ConvertTo<int>(x)).ToArray();
            var searchResults = Session.Query<SuiteSearchModel>().Where(m => !m.Suite && !applicationIds.Contains(m.ApplicationId));
            return new SearchQueryable<SuiteSearchModel>(searchResults, searchText);
        }

        /// <summary>
        /// Gets the suite membership evidence belonging to the application
        /// </summary>
        /// <param name="applicationId">Id of the application</param>
        /// <param name="changes">The changes captured on the client since the last request.</param>
        /// <returns>List of suite evidences filtered by application</returns>
        public IEnumerable<ApplicationEvidenceSuiteMemberListModel> GetRelatedSuiteMemberEvidence(int? applicationId , ListChanges<int, ApplicationSuiteEvidenceChangesModel> changes)
        {
            // Same ordering as for installer evidence: the function is set before the query is
            // built.
            Session.SetChangesTableFunction<ApplicationEvidenceSuiteMemberListModel, int, ApplicationSuiteEvidenceChangesModel>("dbo.Grid_ApplicationSuiteMembershipListModelByApplication({0}, @Changes)", changes, applicationId);

            var relatedSuiteMemberEvidence = Session.Query<ApplicationEvidenceSuiteMemberListModel>();
            return relatedSuiteMemberEvidence;
        }

        /// <summary>
        /// Searching function for the suite Member model
        /// </summary>
        /// <param name="searchText">The text used in the search query</param>
        /// <param name="searchParam">The selected app ids that will be filtered out.</param>
        /// <returns>Suite evidences containing the used query.</returns>
        public IEnumerable<SuiteSearchModel> SearchSuiteMemberEvidence(string searchText, string searchParam)
        {
            // Same parsing as SearchSuiteEvidence, but here applications already marked as suite
            // members are excluded instead of suites.
            var softwareTitleIds = searchParam.Split(',');
            var applicationIds = softwareTitleIds.Select(x => Conversion.ConvertTo<int>(x)).ToArray();
            var searchResults = Session.Query<SuiteSearchModel>().Where(st=>!st.SuiteMember && !applicationIds.Contains(st.ApplicationId));
            return new SearchQueryable<SuiteSearchModel>(searchResults, searchText);
        }

        /// <summary>
        /// Gets the publishers for filter.
        /// </summary>
        /// <returns>Application publishers</returns>
        public IEnumerable<ApplicationPublisher> GetPublishersForFilter()
        {
            var query = Session.Query<SoftwareTitlePublisher>();
            return from x in query select new ApplicationPublisher { PublisherId = x.SoftwareTitlePublisherID, PublisherName = x.PublisherName };
        }

        /// <summary>
        /// Get all of the applications in a search query.
        /// </summary>
        /// <param name="publisherId">publisher Id</param>
        /// <returns>Collection of Product.</returns>
        public IEnumerable<Product> GetApplicationsForFilter(int publisherId)
        {
            var query = Session.Query<SoftwareTitleProduct>().Where(a => a.SoftwareTitlePublisherID == publisherId);
            // PublisherId is copied from the argument rather than read from each row.
            return from a in query select new Product { ApplicationId = a.SoftwareTitleProductID, ApplicationName = a.ProductName, PublisherId = publisherId };
        }

        /// <summary>
        /// Gets the application versions for filter.
        /// </summary>
        /// <param name="productId">The app reference.</param>
        /// <returns>Application Versions</returns>
        public IEnumerable<ApplicationVersion> GetApplicationVersionsForFilter(int productId)
        {
            // An unknown productId gives publisherId 0 instead of throwing, because GetObjectByKey
            // returns null when no object has the key.
            var prod = Session.GetObjectByKey<SoftwareTitleProduct>(productId);
            int publisherId = prod == null ? 0 : prod.SoftwareTitlePublisherID;
            var query = Session.Query<SoftwareTitleVersion>().Where(v => v.SoftwareTitleProductID == productId);
            return from v in query select new ApplicationVersion { ApplicationId = productId, VersionId = v.SoftwareTitleVersionID, VersionName = v.VersionName, VersionWeight = v.VersionWeight, PublisherId = publisherId, IsLocal = v.IsLocal };
        }

        /// <summary>
        /// Gets the application editions for filter.
        /// </summary>
        /// <param name="productId">The app reference.</param>
        /// <returns>Application Editions</returns>
        public IEnumerable<ApplicationEdition> GetApplicationEditionsForFilter(int productId)
        {
            // If the product is missing or has no publisher, publisherId becomes 0.
            var query = Session.Query<SoftwareTitleProduct>().Where(p => p.SoftwareTitleProductID == productId).Select(p => p.SoftwareTitlePublisherIDNullable ?? 0);
            var publisherId = query.FirstOrDefault();
            var query1 = Session.Query<SoftwareTitleEdition>().Where(v => v.SoftwareTitleProductID == productId);
            return from v in query1 select new ApplicationEdition { ApplicationId = productId, EditionId = v.SoftwareTitleEditionID, EditionName = v.EditionName, EditionWeight = v.EditionWeight, PublisherId = publisherId, IsLocal = v.IsLocal };
        }

        /// <summary>
        /// Gets the application editions for filter.
        /// </summary>
        /// <param name="productId">The app references.</param>
        /// <returns>Application Editions</returns>
        public IEnumerable<ApplicationEdition> GetApplicationEditionsForFilter(int[] productId)
        {
            // With several products, the publisher comes from whichever product the query returns
            // first. If none match, it is 0. ApplicationId is left unset on these editions.
            var products = Session.Query<SoftwareTitleProduct>().Where(p => productId.Contains(p.SoftwareTitleProductID)).Select(p => p.SoftwareTitlePublisherID);
            var publisherId = products.FirstOrDefault();

            var query = Session.Query<SoftwareTitleEdition>().Where(v => productId.Contains(v.SoftwareTitleProductID));

            return from v in query select new ApplicationEdition { EditionId = v.SoftwareTitleEditionID, EditionName = v.EditionName, EditionWeight = v.EditionWeight, PublisherId = publisherId, IsLocal = v.IsLocal };
        }

        /// <summary>
        /// return the list of the applicationedition name for filter.
        /// </summary>
        /// <param name="productName">The app reference.</param>
        /// <returns>Application Edition Name</returns>
        public IEnumerable<ApplicationEditionName> GetApplicationEditionsNameForFilter(string productName)
        {
            // Points ApplicationEditionName at dbo.ApplicationEditionInfo before querying. The
            // product name must match exactly.
            Session.OverrideTableName<ApplicationEditionName>("dbo.ApplicationEditionInfo");
            var query = Session.Query<ApplicationEditionName>().Where(v => v.ProductName == productName);
            return from v in query select new ApplicationEditionName { EditionId = v.EditionId, ProductName = v.ProductName, EditionName = v.EditionName };
        }

        /// <summary>
        /// Check if the application name already exists
        /// </summary>
        /// <param name='applicationName'>application name from concatenating publisher, product, version, and edition</param>
        /// <param name='applicationID'>application ID</param>
        /// <param name='publisher'>application's publisher</param>
        /// <param name='product'>application's product</param>
        /// <param name='version'>application's version</param>
        /// <param name='edition'>application's edition</param>
        /// <param name='operatorManageStateID'>applicationm operatorManageStateID (Deferred, Discovered, Excluded, etc..)</param>
        ///<returns>true if the application name exists, false otherwise</returns>
        public bool IsApplicationNameExists(string applicationName, int applicationID, string publisher, string product, string version, string edition, int operatorManageStateID)
        {
            return applicationEditPersistenceStrategy.IsApplicationNameExists(applicationName, applicationID, publisher, product, version, edition, operatorManageStateID);
        }

        /// <summary>
        /// Get the Product's SoftwareTitleProductID for a specified publisher
        /// </summary>
        /// <param name="publisherId">Software title publisher's ID</param>
        /// <param name="productId">Software title product's ID</param>
        /// <returns>production's SoftwareTitleProductID if product exists for specified publisher, 0 otherwise</returns>
        public int GetMatchingProductIDForPublisherAndProduct(int publisherId, int productId)
        {
            // Resolution order is: an exact id under the publisher, then a product of the same
            // name under the publisher, otherwise 0. For example, product 40 "Office" asked with
            // publisher 9, which owns product 55 "Office", returns 55.
            if (productId == 0) // 0 == no product selected so no product will exist
            {
                return 0;
            }
            if (publisherId == 0) // 0 == no publisher selected so return productId
            {
                return productId;
            }
            var publisherMatchList = Session.Query<SoftwareTitleProduct>().Where(p => p.SoftwareTitlePublisherID == publisherId);
            if (publisherMatchList.Any()) // if there's 1 or more matches for the publisher
            {
                var match1 = publisherMatchList.Where(p => p.SoftwareTitleProductID == productId);
                if (match1.Any()) // if there's an immediate match, return the productId
                {
                    return productId;
                }
                var match2 = Session.Query<SoftwareTitleProduct>().Where(p => p.SoftwareTitleProductID == productId);
                string productName = string.Empty;
                if (match2.Any()) // if can get product name from product ID, try matching by product name
                {
                    productName = match2.First().ProductName;
                }
                var match3 = publisherMatchList.Where(p => p.ProductName == productName);
                if (match3.Any()) // if there's a match by product name, return product id
                {
                    return match3.First().SoftwareTitleProductID;
                }
            }
            return 0; // can't determine matching product
        }

        /// <summary>
        /// Get the publisher of a specified product
        /// </summary>
        /// <param name="productId">Software title product's ID</param>
        /// <returns>matching publisher for the product if product exists, null otherwise</returns>
        public IEnumerable<ApplicationPublisher> GetApplicationPublisherForProduct(int productId)
        {
            // Returns null rather than an empty sequence both for 0 and for an unknown product, so
            // callers must check for null.
            if (productId == 0)
            {
                return null;
            }

            var productMatches = Session.Query<SoftwareTitleProduct>().Where(p => p.SoftwareTitleProductID == productId);

            if (productMatches.Any())
            {
                // if there's a match, return the publisher of the product
                var publisherId = productMatches.First().SoftwareTitlePublisherID;
                var publisherResult = Session.Query<SoftwareTitlePublisher>().Where(p => p.SoftwareTitlePublisherID == publisherId);

                var publisherMatch = from p in publisherResult
                                     select new ApplicationPublisher
                                     {
                                         PublisherId = p.SoftwareTitlePublisherID,
                                         PublisherName = p.PublisherName,
                                     };

                return publisherMatch;
            }
            return null; // can't determine matching publisher
        }
        /// <summary>
        /// Gets the overlapping applications.
        /// </summary>
        /// <param name="id">Application's softwareTitleID</param>
        /// <returns>The overlapping applications with the Application's softwareTitleID.</returns>
        public IEnumerable<OverlappingApplicationsListModel> GetOverlappingApplications(int id)
        {
            // The override is set before the query so that {0} is filled with the application id.
            Session.OverrideTableName<OverlappingApplicationsListModel>("dbo.List_OverlappingApplications({0})", id);

            List<OverlappingApplicationsListModel> overlappingApps = Session.Query<OverlappingApplicationsListModel>().ToList();
            // Sorting happens in memory after ToList. Rows whose OverlappingSoftwareTitleID equals
            // id come first, because false sorts before true, and ties are ordered by name.
            overlappingApps = overlappingApps.OrderBy(application => application.OverlappingSoftwareTitleID != id)
                                        .ThenBy(application => application.OverlappingSoftwareTitleName).ToList();

            return overlappingApps;
        }

        /// <summary>
        /// Unassigns the installer evidence for the specified application ID
        /// </summary>
        /// <param name="applicationId">The application identifier.</param>
        /// <param name="evidenceIds">The evidence ids to be unassigned.</param>
        public void UnassignInstallerEvidence(int applicationId, int[] evidenceIds)
        {
            applicationEditPersistenceStrategy.UnlinkInstallerEvidence(applicationId, evidenceIds);
        }

        /// <summary>
        /// Get all accessible applications
        /// </summary>
        /// <returns>Accessible applications</returns>
        private IQueryable<ApplicationsListModel> GetAccessibleApplications()
        {
            // Under the app-rat-only licence, only local applications or ones with installs are
            // accessible. Otherwise every application is.
            var allApplications = Session.QueryCustom<ApplicationsListModel>(() => CustomPropertyHelper
                .GetAllCustomPropertiesInfoForObject((int) CustomPropertyObject.ApplicationEx));

            if (!License.CurrentLicense.HasFNMSProductAppRatLicenseOnly())
            {
                return allApplications;
            }

            return allApplications.Where(
                application => application.CustomSource == CustomSource.Local || application.HasInstalls
                                                                              );
        }


        /// <summary>
        /// gets the software titles removed by for a given app
        /// </summary>
        /// <param name="SoftwareTitleID">software title to get the removed by for</param>
        /// <returns>listing of software title removed by</returns>
        public IEnumerable<ApplicationSoftwareTitleRemovesListModel> GetSoftwareTitleRemoves(int SoftwareTitleID)
         {
           // ToList runs the stored procedure immediately, so the caller gets fully loaded
           // results.
           var results = Session.GetObjectsFromSproc<ApplicationSoftwareTitleRemovesListModel>("dbo.SoftwareTitleRemovesInfoGetManyBySoftwareTitleID",
               new OperandValue(SoftwareTitleID)).ToList();
           return results;
        }

        /// <summary>
        /// gets a list of software titles that caused removes of the given app
        /// </summary>
        /// <param name="SoftwareTitleID">id of software title to get removed by list for</param>
        /// <returns>list of software titles</returns>
        public IEnumerable<ApplicationSoftwareTitleRemovedbyListModel> GetSoftwareTitleRemovedby(int SoftwareTitleID)
        {
            // ToList runs the stored procedure immediately, so the caller gets fully loaded
            // results.
            var results = Session.GetObjectsFromSproc<ApplicationSoftwareTitleRemovedbyListModel>("dbo.SoftwareTitleRemovedByInfoGetManyBySoftwareTitleID",
                new OperandValue(SoftwareTitleID)).ToList();
            return results;
        }
    }
}
