using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.DataInputs;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.LicenseManagement;
using Welrotec.Import.Services.Http;
using Welrotec.Import.Services.Utils;
using Welrotec.Web.Logic.Services.SystemOptions;
using System.Net.Http;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Logic.Core.Impl;

namespace Welrotec.Web.Logic.Services.Computers
{
    /// <summary>
    /// Computer Service used to implementation all computer related business logic
    /// </summary>
    public class ComputersService : LogicServiceBase<IComputersService>, IComputersService
    {
        private IEnterpriseGroupsService m_enterpriseGroups;
        private ComputerEditPersistenceStrategy m_persistence;
        private ISystemOptionsService m_systemOptions;
        private ISystemSettingsService m_systemSettings;
        /// <summary>
        /// DeleteComputers uses both the inventory session and the data inputs service, but both
        /// default to null. A caller that deletes computers must pass them in.
        /// </summary>
        private readonly Lazy<Web.Core.Persistence.IInventoryDatabaseSession> m_imSession;
        private readonly IDataInputsService m_DataInputsService;
        /// <summary>
        /// The external service config and the HTTP client are built on the first Technopedia
        /// request. They are then kept for the life of this service instance.
        /// </summary>
        private ExternalServicesConfig m_externalServicesConfig;
        private IHttpBackgroundClient m_httpClient;

        /// <summary>
        /// This is the service used to implement all computer functionality.
        /// </summary>
        /// <param name="databaseLayer">Computer Service database layer</param>
        /// <param name="enterpriseGroups">Computer Service enterprise group layer</param>
        /// <param name="persistence">Computer Service persistence layer</param>
        /// <param name="systemOptions">Computer Service system options layer</param>
        /// <param name="systemSettings">Computer Service system settings layer</param>
        /// <param name="imSession">Computer Service inventory management session</param>
        /// <param name="dataInputsService">Computer Service data inputs layer</param>
        public ComputersService(IComplianceDatabaseLayer databaseLayer, IEnterpriseGroupsService enterpriseGroups, ComputerEditPersistenceStrategy persistence, ISystemOptionsService systemOptions,
            ISystemSettingsService systemSettings,
            Lazy<Web.Core.Persistence.IInventoryDatabaseSession> imSession = null,
            IDataInputsService dataInputsService = null)
            : base(databaseLayer)
        {
            // Only the four required collaborators are checked; the two optional ones may stay
            // null.
            Ensure.ArgumentNotNull("enterpriseGroups", enterpriseGroups);
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("systemOptions", systemOptions);
            Ensure.ArgumentNotNull("systemSettings", systemSettings);
            m_enterpriseGroups = enterpriseGroups;
            m_persistence = persistence;
            m_systemOptions = systemOptions;
            m_systemSettings = systemSettings;
            m_imSession = imSession;
            m_DataInputsService = dataInputsService;
        }

        /// <summary>
        /// Gets all computers.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllComputers()
        {
            // Each list carries the computer custom property columns. The property info is passed
            // as a delegate so it is only fetched when the query needs it.
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer));
        }

        /// <summary>
        /// Gets all missing computers.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllMissingComputers()
        {
            // This excludes only the IgnoreList status, so ignored computers never appear among
            // the missing ones.
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer))
                .Where(computer => computer.StatusID != (int)ComputerStatus.IgnoreList);
        }

        /// <summary>
        /// Gets all ignored inventory.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllIgnoredInventory()
        {
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer))
                .Where(computer => computer.StatusID == (int)ComputerStatus.IgnoreList);
        }

        /// <summary>
        /// Gets all discarded devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllDiscardedDevices()
        {
            // Both discarded asset statuses count, whether the record was discarded as an asset or
            // as inventory.
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer))
                .Where(computer => (computer.AssetStatusID == (int)AssetStatus.DiscardedAsset || computer.AssetStatusID == (int)AssetStatus.DiscardedInventory));
        }

        /// <summary>
        /// Gets all active inventory.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllActiveInventory()
        {
            // The table override is set on the session before the query is built, so the query
            // reads the active-only grid source.
            Session.OverrideTableName<ComputerListModel>("Grid_ComputersListModel_Active");
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer));
        }



        /// <summary>
        /// Gets all unlinked computers.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllWithoutLinkedAsset()
        {
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer))
                .Where(computer => computer.AssetID == null);
        }

        /// <summary>
        /// Gets all computers with inventory issues.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ComputerListModel> GetAllInventoryIssues()
        {
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer))
                .Where(model => model.NotificationCount > 0);
        }

        /// <summary>
        /// Gets Computer for Edit
        /// </summary>
        /// <param name="computerId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ComputerPropertiesModel GetComputerForEdit(int computerId, int? type)
        {
            ComputerPropertiesModel model = null;
            // An ID of 0 means a new record; the type picks which empty template to load.
            if (computerId == 0) // singular edit of 'new' record or multiedit of 'new' record
            {
                model = m_persistence.LoadEmpty(type);
            }
            else // singular edit of existing record
            {
                model = m_persistence.Load(computerId);
            }

            // This runs for both new and existing records, so a VM always shows the current sync
            // setting.
            UpdateVMLocationToHost(model);

            return model;
        }


        /// <summary>
        /// Gets Computers for Edit
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ComputerPropertiesModel GetComputersForEdit(int[] ids)
        {
            var retVal = m_persistence.LoadMultiple(ids);
            return retVal;
        }

        /// <summary>
        /// Gets the virtual machines.
        /// </summary>
        /// <param name="hostComputerId">The host computer id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns></returns>
        public IEnumerable<VirtualMachinesListModel> GetVirtualMachines(int? hostComputerId, ListChanges<int> changes)
        {
            // The pending, unsaved list changes are bound as @Changes together with the host ID.
            // This must happen before Query so the grid reflects the edits in progress.
            Session.SetChangesTableFunction<VirtualMachinesListModel, int>("dbo.Grid_VirtualMachinesListByHostComputerID({0}, @Changes)", changes, hostComputerId);
            var retVal = Session.Query<VirtualMachinesListModel>();
            return retVal;
        }

        /// <summary>
        /// Gets the applications.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<ComputerApplicationsListModel> GetApplications(int computerId)
        {
            // The computer ID is passed into the table function; the override must come before
            // Query.
            Session.OverrideTableName<ComputerApplicationsListModel>("dbo.GetInstalledApplicationByComputerId({0})", computerId);
            return Session.Query<ComputerApplicationsListModel>();
        }

        /// <summary>
        /// Gets the container applications.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<ComputerContainerApplicationsListModel> GetContainerApplications(int computerId)
        {
            Session.OverrideTableName<ComputerContainerApplicationsListModel>("dbo.GetInstalledContainerApplicationsByComputerId({0})", computerId);
            return Session.Query<ComputerContainerApplicationsListModel>();
        }

        /// <summary>
        /// Gets the installer evidence.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns></returns>
        public IEnumerable<ComputerEvidenceInstallerListModel> GetInstallerEvidence(int? computerId, ListChanges<int, ComputerInstallerEvidenceChangesModel> changes)
        {
            Session.SetChangesTableFunction<ComputerEvidenceInstallerListModel, int, ComputerInstallerEvidenceChangesModel>(
                "dbo.Grid_ComputerInstallerEvidenceListModelByComputer({0}, @Changes)", changes, computerId);

            var retVal = Session.Query<ComputerEvidenceInstallerListModel>();
            return retVal;
        }

        /// <summary>
        /// Gets the file evidence.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns></returns>
        public IEnumerable<ComputerEvidenceFileListModel> GetFileEvidence(int? computerId, ListChanges<int, ComputerFileEvidenceChangesModel> changes)
        {
            Session.SetChangesTableFunction<ComputerEvidenceFileListModel, int, ComputerFileEvidenceChangesModel>(
                "dbo.Grid_ComputerFileEvidenceListModelByComputer({0}, @Changes)", changes, computerId);

            var retVal = Session.Query<ComputerEvidenceFileListModel>();
            return retVal;
        }

        /// <summary>
        /// Gets the WMI evidence.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns></returns>
        public IEnumerable<ComputerEvidenceWMIListModel> GetWMIEvidence(int? computerId, ListChanges<int, ComputerWMIEvidenceChangesModel> changes)
        {
            Session.SetChangesTableFunction<ComputerEvidenceWMIListModel, int, ComputerWMIEvidenceChangesModel>(
                "dbo.Grid_ComputerWMIEvidenceListModelByComputer({0}, @Changes)", changes, computerId);

            var retVal = Session.Query<ComputerEvidenceWMIListModel>();
            return retVal;
        }


        /// <summary>
        /// Gets the VDI templates.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<VdiTemplatesListModel> GetVdiTemplates(int computerId)
        {
            VDICatalogCollection templates = DatabaseLayer.Procedures.AccessedVDICatalogsGetByComplianceComputerID(computerId);
            // The projection is deferred over the collection the procedure already returned. Each
            // template's ID is its compliance computer ID.
            return templates.Select(vdi => new VdiTemplatesListModel
            {
                VdiTemplateId = vdi.TemplateComplianceComputerID,
                VdiTemplateName = vdi.CatalogName,
                VdiTemplateAccessMode = vdi.AccessMode
            });
        }

        /// <summary>
        /// Gets the containers.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<ComputerContainersListModel> GetContainers(int? computerId)
        {
            Session.OverrideTableName<ComputerContainersListModel>("dbo.Grid_ComputerContainersListModelByComputer({0})", computerId);
            return Session.Query<ComputerContainersListModel>();
        }

        /// <summary>
        /// Gets the image containers.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<ComputerImageContainersListModel> GetImageContainers(int? computerId)
        {
            Session.OverrideTableName<ComputerImageContainersListModel>("dbo.Grid_ImageComputerContainersListModelByComputer({0})", computerId);
            return Session.Query<ComputerImageContainersListModel>();
        }

        /// <summary>
        /// Gets the computer history.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        public IEnumerable<ComputerHistoryListModel> GetComputerHistory(int computerId)
        {
            // A history row is kept in one of two cases: it has a title and is not an unlink or
            // unknown link event, or it has a license and is not an allocate or unallocate event.
            // && binds tighter than ||, so a row with both a title and a license passes if either
            // half holds.
            int[] linkType = new int[]
            {
                (int)ComplianceHistoryType.CompLinkHistoryFlagUnlink,
                (int)ComplianceHistoryType.CompLinkHistoryFlagUnknown,
            };
            int[] allocType = new int[]
            {
                (int)ComplianceHistoryType.CompAllocationHistoryTypeUnallocate,
                (int)ComplianceHistoryType.CompAllocationHistoryTypeAllocate
            };
            return GetHistoryModel<ComputerHistoryListModel>(h => h.ComplianceComputerID == computerId)
                .Where(x => x.SoftwareTitleID != null && !linkType.Contains(x.ComplianceHistoryTypeID) || x.SoftwareLicenseID != null && !allocType.Contains(x.ComplianceHistoryTypeID));
        }

        /// <summary>
        /// Saves the computer.
        /// </summary>
        /// <param name="computer">The computer.</param>
        public void SaveComputer(ComputerPropertiesModel computer)
        {
            m_persistence.Save(computer);
        }

        /// <summary>
        /// Gets the data from technopedia.
        /// </summary>
        /// <param name="technopediaId">The technopedia id.</param>
        /// <returns></returns>
        public ComputerModel GetComputerDataFromTechnopedia(string technopediaId)
        {
            try
            {
                // The config is loaded once and reused on later calls.
                if (m_externalServicesConfig == null)
                {
                    m_externalServicesConfig = ExternalServicesConfig.LoadConfiguration();
                }
                var config = m_externalServicesConfig.Technopedia;
                // The client is created once, with the decrypted API key, and shared by later
                // requests from this instance.
                m_httpClient = m_httpClient ?? new HttpBackgroundClient(
                            25,
                            false,
                            false,
                            m_externalServicesConfig.Decrypt(config.EncryptedApiKey, config.ApiKey),
                            null,
                            1d,
                            true,
                            true);

                var fullUrl = Path.Combine(config.ServiceUrl, technopediaId);
                var result = m_httpClient.GetData<TechnopediaResponse>(fullUrl);
                // The model details come from the response's computer part, while the manufacturer
                // comes from its owner.
                var computer = GetComputerFromTechnopediaComputer(result.Result.Computer);
                computer.ComputerModelTPID = technopediaId;
                computer.Manufacturer = result.Result.Owner;
                return computer;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// Gets the computer from technopedia computer.
        /// </summary>
        /// <param name="tComputer">The computer.</param>
        /// <returns></returns>
        public ComputerModel GetComputerFromTechnopediaComputer(TechnopediaComputer tComputer)
        {
            ComputerModel computerModel = new ComputerModel();
            computerModel.Model = tComputer.Model;
            computerModel.ModelUrl = tComputer.ModelUrl;
            computerModel.Product = tComputer.Product;
            computerModel.Title = tComputer.Title;
            DateTime intAt;
            // A date is set only when there is no exception text and the value parses with the
            // current culture. Otherwise the model keeps its default.
            if (string.IsNullOrEmpty(tComputer.IntroducedException) &&
                DateTime.TryParse(tComputer.IntroducedAt, out intAt))
                computerModel.IntroducedAt = intAt;
            DateTime obsAt;
            if (string.IsNullOrEmpty(tComputer.ObsoleteException) &&
                 DateTime.TryParse(tComputer.ObsoleteAt, out obsAt))
                computerModel.ObsoleteAt = obsAt;

            return computerModel;
        }


        /// <summary>
        /// Setups the model for edit.
        /// </summary>
        /// <param name="computer">The computer.</param>
        /// <returns></returns>
        public ComputerPropertiesModel SetupModelForEdit(ComputerPropertiesModel computer)
        {
            // The record is reloaded, then the posted hardware fields are copied over it. This way
            // the user's unsaved hardware edits survive a redisplay, while every other field is
            // fresh from the store.
            var editComputerModel = computer.IsMultiEdit ? GetComputersForEdit(computer.Ids) : GetComputerForEdit(computer.ComplianceComputerID, computer.InventoryDeviceType);
            editComputerModel.ComputerModel = computer.ComputerModel;
            editComputerModel.Processors = computer.Processors;
            editComputerModel.Cores = computer.Cores;
            editComputerModel.Threads = computer.Threads;
            editComputerModel.Sockets = computer.Sockets;
            editComputerModel.PartialNoOfProcessors = computer.PartialNoOfProcessors;
            editComputerModel.ProcessorType = computer.ProcessorType;
            editComputerModel.ClockSpeed = computer.ClockSpeed;
            editComputerModel.VirtualMachines = computer.VirtualMachines;
            editComputerModel.Role = computer.Role;
            editComputerModel.AssignedChassisType = computer.AssignedChassisType;

            return editComputerModel;
        }

        /// <summary>
        /// Deletes the specified computers.
        /// </summary>
        /// <param name="ids">The IDs.</param>
        /// <returns></returns>
        public int DeleteComputers(int[] ids)
        {
            // Only IDs the current user may delete are kept. The count returned is for those IDs,
            // not for the IDs requested: 5 requested and 3 permitted returns 3.
            var editableIDs = Session.GetKeysByCurrentUser<ComplianceComputer>(ids, "delete");
            // Get the external IDs also, before deleting the computer.
            int[] externalIDs = GetExternalIDs(editableIDs.ToArray());

            // Both sessions work inside explicit transactions, and the inventory session commits
            // first. Any exception before the commits rolls back both sessions and is rethrown.
            try
            {
                ((Session)Session).ExplicitBeginTransaction();
                ((Session)m_imSession.Value.Session).ExplicitBeginTransaction();

                m_persistence.DeleteMany(editableIDs.ToArray());
                // The inventory procedure is skipped when none of the computers has an external
                // ID.
                if (externalIDs.Length > 0)
                {
                    // The IDs go to the procedure as a single formatted list argument.
                    m_imSession.Value.Session.ExecuteProcedure("DeleteComputerByIds", MultiEditHelper.FormatListOfIDs(externalIDs));
                }

                ((Session)m_imSession.Value.Session).ExplicitCommitTransaction();
                ((Session)Session).ExplicitCommitTransaction();
            }
            catch
            {
                ((Session)m_imSession.Value.Session).ExplicitRollbackTransaction();
                ((Session)Session).ExplicitRollbackTransaction();
                throw;
            }

            return editableIDs.Count;
        }

        #region Cloud Services

        /// <summary>
        /// Used to check if a service provider is used
        /// </summary>
        /// <param name="cloudServiceProviderID">Service provider ID</param>
        /// <returns></returns>
        public bool CloudServiceProviderDelete(int cloudServiceProviderID)
        {
            // A provider is removed only when no computer references it. The return value tells
            // the caller whether the removal happened.
            var isNotInUse = !Session.Query<ComplianceComputer>().Any(i => i.CloudServiceProviderID == cloudServiceProviderID);
            if (isNotInUse)
            {
                DatabaseLayer.CloudServiceProvider.RemoveByID(cloudServiceProviderID);
            }
            return isNotInUse;
        }

        /// <summary>
        /// Used to update a service provider
        /// </summary>
        /// <param name="cloudServiceProviderID">Service provider ID</param>
        /// <param name="newName">The new provider name</param>
        /// <returns></returns>
        public bool CloudServiceProviderRename(int cloudServiceProviderID, string newName)
        {
            bool retVal = false;
            // Returns false when the name is taken by another provider, when the provider no
            // longer exists, or when an exception occurs. In every false case the transaction is
            // rolled back.
            DatabaseLayer.BeginTransaction();
            try
            {
                if (CloudServiceProviderIsUnique(newName, cloudServiceProviderID))
                {
                    var cloudServiceProvider = DatabaseLayer.CloudServiceProvider.GetByID(cloudServiceProviderID);
                    if (cloudServiceProvider != null)
                    {
                        cloudServiceProvider.Name = newName;
                        DatabaseLayer.CloudServiceProvider.Save(cloudServiceProvider);
                        DatabaseLayer.CommitTransaction();
                        retVal = true;
                    }
                }
                if (!retVal)
                {
                    DatabaseLayer.RollbackTransaction();
                }
            }
            catch
            {
                DatabaseLayer.RollbackTransaction();
            }           
  
            return retVal;
        }

        /// <summary>
        /// Used to check if a service provider already exists before add or update
        /// </summary>
        /// <param name="newName">The new provider name</param>
        /// <param name="cloudServiceProviderID">Service provider ID</param>
        /// <returns></returns>
        public bool CloudServiceProviderIsUnique(string newName, int? cloudServiceProviderID = null)
        {
            // Runs of whitespace collapse to one space and the ends are trimmed. For example, "
            // Big   Cloud " becomes "Big Cloud".
            var normalizedNewName = Regex.Replace(newName, @"\s+", " ").Trim();

            var existingCSP = DatabaseLayer.CloudServiceProvider.GetByName(normalizedNewName);
            if (existingCSP != null)
            {
                // A match counts as unique only when it is the provider being renamed. With no ID,
                // as when adding, any match is a duplicate.
                return (cloudServiceProviderID != null && existingCSP.CloudServiceProviderID == cloudServiceProviderID);
            }
            return true;
        }

        /// <summary>
        /// Used to add the Service provider
        /// </summary>
        /// <param name="name">The new provider name</param>
        /// <returns></returns>
        public int? CloudServiceProviderAdd(string name)
        {
            // Returns the new provider's ID, or null when the name is taken or the save fails.
            int? retVal = null;
            DatabaseLayer.BeginTransaction();
            try
            {
                if (CloudServiceProviderIsUnique(name))
                {
                    var cloudServiceProvider = new CloudServiceProvider(name);
                    retVal = DatabaseLayer.CloudServiceProvider.Save(cloudServiceProvider);
                    DatabaseLayer.CommitTransaction();
                }
                else
                {
                    DatabaseLayer.RollbackTransaction();
                }
            }
            catch 
            {
                DatabaseLayer.RollbackTransaction();
            }

            return retVal;
        }

        /// <summary>
        /// Gets all service providers
        /// </summary>
        /// <returns></returns>
        public List<CloudServiceProvider> CloudServiceProviderGetAll()
        {
            return Session.Query<CloudServiceProvider>().ToList();
        }

        /// <summary>
        /// Gets all service instance types
        /// </summary>
        /// <returns></returns>
        public List<CloudServiceInstanceType> CloudServiceInstanceTypeGetAll()
        {
            return Session.Query<CloudServiceInstanceType>().ToList();
        }

        /// <summary>
        /// Gets all service regions
        /// </summary>
        /// <returns></returns>
        public List<CloudServiceRegion> CloudServiceRegionGetAll()
        {
            return Session.Query<CloudServiceRegion>().ToList();
        }

        /// <summary>
        /// Gets all service availability zones
        /// </summary>
        /// <returns></returns>
        public List<AvailabilityZone> CloudServiceAvailabilityZoneGetAll()
        {
            return Session.Query<AvailabilityZone>().ToList();
        }
        #endregion

        private int[] GetExternalIDs(int[] deviceIDs)
        {
            // A null or empty input returns an empty array without looking up the feed.
            if (deviceIDs == null || !deviceIDs.Any())
            {
                return new int[0];
            }
            // With no feed for the GalveTix inventory connection, there are no external IDs, so
            // DeleteComputers skips the inventory delete.
            var imConnectionID = m_DataInputsService.GetFeedByConnectionString("GalveTix",
                DatabaseConnectionHelper.GetIMConnectionString());
            if (!imConnectionID.HasValue)
            {
                return new int[0];
            }
            return
                Session.Query<ComputerExternalDetailModel>().Where(ic => ic.FeedID == imConnectionID && deviceIDs.Contains(ic.ComplianceComputerID))
                    .Select(ic => ic.ExternalID).ToArray();
        }

        /// <summary>
        /// Searches for computers.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <param name="instanceSpecific">if set to <c>true</c> [instance specific].</param>
        /// <param name="includeArchivedComputers">if set to <c>true</c> [include archived computers].</param>
        /// <returns></returns>
        public IEnumerable<ComputerSearchModelBase> SearchForComputers(string searchText, bool instanceSpecific, bool includeArchivedComputers = false)
        {
            IQueryable<ComputerSearchModelBase> searchedComputers;
            // The archived variant includes computers of every status.
            if (includeArchivedComputers)
            {
                searchedComputers = Session.Query<ComputerSearchModelIncludeAllComplianceComputerStatus>();
            }
            else
            {
                searchedComputers = Session.Query<ComputerSearchModel>();
            }

            if (instanceSpecific)
            {
                // Every instance is loaded, and the distinct computer IDs are kept in memory. The
                // filter then matches only computers that host an instance.
                var instances = Session.GetAllObjects<Instance>();
                var computerInstances = new List<int>(instances.Select(i => i.ComplianceComputerID).Distinct());
                searchedComputers = searchedComputers.Where(c => computerInstances.Contains(c.ComplianceComputerID));
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Convert the text to lower.  Linq to XPO will apply
                // the conversion in the generated SQL for each string
                // being searched, which would kill performance.
                string searchTextLower = searchText.ToLower();
                searchedComputers = searchedComputers
                    .Where(c =>
                            c.ComputerName.ToLower().Contains(searchTextLower) ||
                            c.DomainName.ToLower().Contains(searchTextLower) ||
                            c.OperatingSystem.ToLower().Contains(searchTextLower) ||
                            c.SerialNo.ToLower().Contains(searchTextLower) ||
                            c.Manufacturer.ToLower().Contains(searchTextLower) ||
                            c.AssignedUser.ToLower().Contains(searchTextLower) ||
                            c.CalculatedUser.ToLower().Contains(searchTextLower) ||
                            c.ModelNo.ToLower().Contains(searchTextLower) ||
                            c.LocationPath.ToLower().Contains(searchTextLower) ||
                            c.BusinessUnitPath.ToLower().Contains(searchTextLower) ||
                            c.CostCenterPath.ToLower().Contains(searchTextLower) ||
                            c.ServiceProvider.ToLower().Contains(searchTextLower));
            }

            return searchedComputers;
        }

        /// <summary>
        /// Gets all virtual devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<VirtualDesktopModel> GetAllVirtualDevices()
        {
            return Session.Query<VirtualDesktopModel>();
        }

        /// <summary>
        /// Gets all remote computers.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RemoteDeviceModel> GetAllRemoteComputers()
        {
            return Session.Query<RemoteDeviceModel>();
        }

        /// <summary>
        /// Gets all assets.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LinkedAssetsListModel> GetAllAssets()
        {
            // Only assets with ManagedType set are returned.
            return Session.Query<LinkedAssetsListModel>()
                .Where(asset => asset.ManagedType);
        }

        /// <summary>
        /// Computers the search assets.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public IEnumerable<LinkedAssetsListModel> ComputerSearchAssets(string searchText)
        {
            var retVal = new SearchQueryable<LinkedAssetsListModel>(Session.Query<LinkedAssetsListModel>(), searchText);
            return retVal;
        }      

        /// <summary>
        /// Gets the licenses.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <param name="changes">The changes.</param>
        /// <returns></returns>
        public IEnumerable<ComputerLicensesListModel> GetLicenses(int? computerId, ListChanges<string, ComputerLicensesConsumptionModel> changes)
        {
            Session.SetChangesTableFunction<ComputerLicensesListModel, string, ComputerLicensesConsumptionModel>(
                "dbo.Grid_LicenseListModelByComputerID({0},@Changes)", changes, computerId);
            return Session.Query<ComputerLicensesListModel>();
        }

        /// <summary>
        /// Gets the linked inventory ID.
        /// </summary>
        /// <param name="assetID">The asset ID.</param>
        /// <returns></returns>
        public int? GetLinkedInventoryID(int assetID)
        {
            // If several computers link to the asset, the first one is used; null means the asset
            // is unlinked.
            var computer = Session.Query<ComputerListModel>().Where(cc => cc.AssetID == assetID).FirstOrDefault();
            if (computer != null)
            {
                return computer.ComplianceComputerID;
            }
            return null;
        }

        /// <summary>
        /// Activates the inventory.
        /// </summary>
        /// <param name="ids">The IDs.</param>
        /// <returns></returns>
        public ChangeToActiveStatusResult ActivateInventory(int[] ids)
        {
            // The IDs are narrowed to those the user may modify before activation.
            int[] editableIDs = GetModifiableComputers(ids);
            return m_persistence.ActivateInventory(editableIDs);
        }

        /// <summary>
        /// Determines whether [is change to active within license limits] [the specified ids].
        /// </summary>
        /// <param name="ids">The IDs.</param>
        /// <returns>
        ///   <c>true</c> if [is change to active within license limits] [the specified ids]; otherwise, <c>false</c>.
        /// </returns>
        public ChangeToActiveStatusResult IsChangeToActiveWithinLicenseLimits(int[] ids)
        {
            // This check works on the IDs exactly as given; no permission filtering is applied
            // here.
            return m_persistence.IsChangeToActiveWithinLicenseLimits(ids);
        }

        /// <summary>
        /// Gets the available active device inventory.
        /// </summary>
        /// <returns></returns>
        public int GetAvailableActiveDeviceInventory()
        {
            return m_persistence.GetAvailableActiveDeviceInventory();
        }

        /// <summary>
        /// Gets the available active server inventory.
        /// </summary>
        /// <returns></returns>
        public int GetAvailableActiveServerInventory()
        {
            return m_persistence.GetAvailableActiveServerInventory();
        }

        /// <summary>
        /// Determines whether [is server operating system] [the specified os].
        /// </summary>
        /// <param name="OS">The os.</param>
        /// <returns>
        ///   <c>true</c> if [is server operating system] [the specified os]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsServerOperatingSystem(string OS)
        {
            return m_persistence.IsServerOperatingSystem(OS);
        }

        /// <summary>
        /// Ignores the inventory.
        /// </summary>
        /// <param name="ids">The IDs.</param>
        /// <returns></returns>
        public int IgnoreInventory(int[] ids)
        {
            // Returns the number of permitted computers, not the number requested.
            int[] editableIDs = GetModifiableComputers(ids);
            m_persistence.IgnoreInventory(editableIDs);
            return editableIDs.Length;
        }



        /// <summary>
        /// Gets the related computers.
        /// </summary>
        /// <param name="Id">The id.</param>
        /// <returns></returns>
        [Cache(CacheScope.User, 60)]
        public IList<KeyValuePair<int, string>> GetRelatedComputers(int Id)
        {
            VirtualMachineInfoCollection vmCol = DatabaseLayer.Procedures.GetVirtualMachineInfoCollectionByHostComputerId(Id);
            StringWithKey<int> vmKeyTable = new StringWithKey<int>((int)BusinessLayer.Common.ComplianceObject.Computer, vmCol, "ComplianceComputerID", "ComputerName");
            var retVal = new List<KeyValuePair<int, string>>();
            // The keys come back as objects and are converted to int for the caller.
            foreach (KeyValuePair<object, string> vmKeyPair in vmKeyTable.PossibleValues)
            {
                KeyValuePair<int, string> item = new KeyValuePair<int, string>(Convert.ToInt32(vmKeyPair.Key), vmKeyPair.Value);
                retVal.Add(item);
            }
            return retVal;
        }

        /// <summary>
        /// Determines whether [should virtual machine follow host].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [should virtual machine follow host]; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldVirtualMachineFollowHost()
        {
            var inventoryOptions = m_systemOptions.GetInventoryOptions();
            return inventoryOptions.LinkVMAssetsToVMHost;
        }

        /// <summary>
        /// Updates the location to host.
        /// </summary>
        /// <param name="editComputerModel">The edit computer model.</param>
        private void UpdateVMLocationToHost(ComputerPropertiesModel editComputerModel)
        {
            // Only virtual machines take the sync setting; other types keep the loaded value.
            if (editComputerModel.ComputerTypeID == ((int)ComplianceObject.VirtualMachine))
            {
                var inventoryOptions = m_systemOptions.GetInventoryOptions();
                editComputerModel.SyncLocationwithVMHost = inventoryOptions.UpdateVMLocationToHost;
            }
        }

        /// <summary>
        /// Gets the computer name by ID.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        [Cache(CacheScope.Server, 60)]
        public string GetComputerNameByID(int computerId)
        {
            var computer = DatabaseLayer.ComplianceComputer.GetByID(computerId);
            return computer.ComputerName;
        }

        /// <summary>
        /// Gets the type of the computer.
        /// </summary>
        /// <param name="computerId">The computer id.</param>
        /// <returns></returns>
        [Cache(CacheScope.Server, 60)]
        public string GetComputerType(int computerId)
        {
            // Two lookups are made: the computer's type ID, then that type's default display
            // value.
            var typeId = DatabaseLayer.ComplianceComputer.GetByID(computerId).ComplianceComputerTypeID;
            var computerType = DatabaseLayer.ComplianceComputerType.GetByID(typeId);
            return computerType.DefaultValue;
        }


        /// <summary>
        /// Gets the vmware and v center computers.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public IEnumerable<VmwareInstallationsListModel> GetVmwareAndVCenterComputers(string searchText)
        {
            var retVal = new SearchQueryable<VmwareInstallationsListModel>(Session.Query<VmwareInstallationsListModel>(), searchText);
            return retVal;
        }

        /// <summary>
        /// Determines whether [is inventory device type supported] [the specified device type].
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <returns>
        ///   <c>true</c> if [is inventory device type supported] [the specified device type]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsInventoryDeviceTypeSupported(int deviceType)
        {
            // The flags accumulate with OR. The DAR types count when the app rationalization
            // product is available. The standard types count when the full product is either
            // missing from the license or available. For example, a license with no full product
            // entry still supports the standard types.
            bool isSupported = false;
            if (License.CurrentLicense.FNMSProductAppRat.Available)
                isSupported |= GalveTix.Compliance.Logic.Core.Impl.ComputerSaver.s_SupportedComplianceComputerTypesForDAR.Contains(deviceType);

            if (!License.CurrentLicense.FNMSProductFull.PresentInLicense || License.CurrentLicense.FNMSProductFull.Available)
                isSupported |= GalveTix.Compliance.Logic.Core.Impl.ComputerSaver.s_SupportedComplianceComputerTypes.Contains(deviceType);

            return isSupported;
        }
        /// <summary>
        /// Gets the modifiable computers.
        /// </summary>
        /// <param name="computerIds">The computer ids.</param>
        /// <returns></returns>
        private int[] GetModifiableComputers(IEnumerable<int> computerIds)
        {
            // This uses the "modify" permission, while deletion uses "delete".
            return Session.GetKeysByCurrentUser<ComplianceComputer>(computerIds, "modify").ToArray();
        }

        /// <summary>
        /// Gets all cloud service instances.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CloudServiceInstanceListModel> GetAllCloudServiceInstances()
        {
            return Session.Query<CloudServiceInstanceListModel>();
        }

        /// <summary>
        /// Checks the unique instance ID service provider ID.
        /// </summary>
        /// <param name="computer">The computer.</param>
        /// <returns></returns>
        public bool CheckUniqueInstanceIDServiceProviderID(ComputerPropertiesModel computer)
        {
            var instanceCloudID = computer.InstanceCloudID;
            var providerID = computer.CloudServiceProviderID;
            var cloudServiceInstanceID = computer.CloudServiceInstanceID;
            // A duplicate is checked only when a cloud instance ID is set and a provider is
            // chosen. The instance's own record is excluded from the match.
            if (!string.IsNullOrEmpty(instanceCloudID) && providerID != 0)
            {
                return (Session.Query<CloudServiceInstance>()
                           .Count(ub => ub.InstanceCloudID.Equals(instanceCloudID) &&
                                        ub.CloudServiceProviderID == providerID && ub.CloudServiceInstanceID != cloudServiceInstanceID)) > 0;
            }
            return false;
        }

        /// <summary>
        /// Gets the cloud service provider by ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public CloudServiceProvider CloudServiceProviderGetByID(int id)
        {
            // SingleOrDefault throws if more than one provider has the ID.
            return Session.Query<CloudServiceProvider>().Where(cb => cb.CloudServiceProviderID == id).SingleOrDefault();
        }

        /// <summary>
        /// Gets all archived devices.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Welrotec.Web.Data.ViewModels.Computers.ComputerListModel> GetAllArchivedDevices()
        {
            // The archived grid source is set on the session before the query is built.
            Session.OverrideTableName<ComputerListModel>("Grid_ComputersListModel_Archived");
            return CustomPropertyHelper.QueryCustom<ComputerListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)ComplianceObject.Computer));
        }
    }
}
