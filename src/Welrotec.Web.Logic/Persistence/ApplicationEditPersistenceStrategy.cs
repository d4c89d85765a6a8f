/*
 * Loads, creates, updates and deletes software title records for the application edit screen. It
 * does this by translating between the compliance layer's SoftwareTitlePropertyAdapter and
 * ApplicationEditModel. Load paths fetch an adapter through SoftwareTitleAdapterPersistence, run
 * MapToModel and then read alerts. Create and update run MapToAdapter, save the adapter, rewrite
 * version and edition weights and reprocess alerts, and an update first merges the edit with a
 * freshly mapped copy of the stored titles and throws when that merge fails. The version and
 * edition helpers turn flat lists into priority groups and give locally created entries fractional
 * weights that fall between the fixed weights of external entries. All steps share the Session and
 * DatabaseLayer from the base strategy, and the enterprise groups service is used only while
 * mapping category paths.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.LicenseManagement;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Standard persistence strategy for applications.
    /// </summary>
    public class ApplicationEditPersistenceStrategy : DynamicPersistenceStrategy<ApplicationEditModel>
    {
        /// <summary>
        /// The enterprise groups service.
        /// </summary>
        private IEnterpriseGroupsService m_enterpriseGroupsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationEditPersistenceStrategy"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        /// <param name="enterpriseGroupsService">The enterprise groups service.</param>
        public ApplicationEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IEnterpriseGroupsService enterpriseGroupsService)
            : base(databaseLayer)
        {
            // The service is kept for MapToModel, which hands it to FillGeneralInformation to
            // build the localized category path; it is checked here so a missing service shows up
            // at construction instead of on the first load.
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);
            m_enterpriseGroupsService = enterpriseGroupsService;
        }

        #region Load

        /// <summary>
        /// Builds the model for a new application: a fresh SoftwareTitlePropertyAdapter with no key
        /// is run through MapToModel, so the screen starts from the adapter's defaults. No
        /// notifications are read, since no title exists yet to own alerts.
        /// </summary>
        protected override ApplicationEditModel LoadEmptyCore(int? type)
        {
            var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
            var legacyPropertyAdapter = new SoftwareTitlePropertyAdapter();
            var editModel = new ApplicationEditModel();
            // MapToModel still runs its database lookups (related licenses, end-of-support lists,
            // tenant setting) keyed on whatever SoftwareTitleID the empty adapter carries.
            MapToModel(legacyPropertyAdapter, editModel);
            return editModel;
        }

        /// <summary>
        /// Single-title load: the adapter is read by key, mapped into a new model, and then alerts
        /// are attached.
        /// </summary>
        protected override ApplicationEditModel LoadCore(int key)
        {
            var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
            SoftwareTitlePropertyAdapter legacyPropertyAdapter = adapterPersistence.GetPropertyAdapter(key);
            var editModel = new ApplicationEditModel();
            MapToModel(legacyPropertyAdapter, editModel);
            // Must follow MapToModel, because LoadNotifications reads SoftwareTitleID, which
            // FillGeneralInformation copies from the adapter.
            LoadNotifications(editModel);
            return editModel;
        }

        /// <summary>
        /// Multi-edit load: the persistence layer returns one adapter built from all selected keys,
        /// and the model is constructed with the same keys.
        /// </summary>
        protected override ApplicationEditModel LoadMultipleCore(int[] keys)
        {
            var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
            SoftwareTitlePropertyAdapter legacyPropertyAdapter = adapterPersistence.GetPropertyAdapter(keys);
            var editModel = new ApplicationEditModel(keys);
            MapToModel(legacyPropertyAdapter, editModel);
            LoadNotifications(editModel);
            return editModel;
        }

        private void LoadNotifications(ApplicationEditModel applicationEditModel)
        {
            // Calls the stored procedure with a single operand, the SoftwareTitleID that
            // MapToModel placed on the model; in multi-edit this is whatever ID the combined
            // adapter reported.
            var alerts = Session.GetObjectsFromSproc<AlertInfo>("dbo.GetAlertsByApplicationIds", new OperandValue(applicationEditModel.SoftwareTitleID));

            // The raw AlertInfo rows are converted by NotificationModel.FillNotifications and
            // replace any notifications already on the model.
            applicationEditModel.Notifications = NotificationModel.FillNotifications(alerts);
        }

        #endregion

        #region Create

        /// <summary>
        /// Creates one title inside a session transaction. The model is mapped onto a blank adapter
        /// and saved, and the returned ID is written back to the model before weights and alerts
        /// are processed, so both of those steps see the new title.
        /// </summary>
        protected override void CreateCore(ApplicationEditModel model)
        {
            using (IDbTransaction transaction = Session.DoTransaction())
            {
                var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
                // The parameterless GetPropertyAdapter gives an adapter with no stored title,
                // which MapToAdapter then fills.
                SoftwareTitlePropertyAdapter propertyAdapter = adapterPersistence.GetPropertyAdapter();
                // The model is passed as both the edited and the existing application, so
                // UpdateSoftwareLicensePriority finds every existing license in the new order and
                // queues no license removals.
                MapToAdapter(model, model, propertyAdapter);
                // These three flags are set after MapToAdapter has run, and
                // MapToAdapterGeneralInformation does not copy them, so they change the model
                // handed back to the caller rather than the adapter being saved.
                model.IsLocked = false;
                model.IsLocal = true;
                model.IsUpdatedByARL = false;
                // Save takes the adapter by reference, and the ID it returns becomes the model's
                // SoftwareTitleID; the later steps use the adapter as it stands after the save.
                model.SoftwareTitleID = adapterPersistence.Save(ref propertyAdapter);
                // Runs after the save so that the adapter's version and edition carry database
                // IDs. UpdateVersionOrder and UpdateEditionOrder only write the weight of a new
                // version or edition when those IDs are non-zero.
                SaveEditionAndVersionOrder(model, propertyAdapter);
                // Alerts are processed for the newly saved title only. No extra installer evidence
                // IDs are passed, so the evidence step covers just the links stored for this
                // title.
                SaveNotifications(new[] { propertyAdapter.SoftwareTitleID });

                // For creates, explicitly commit the transaction to ensure ID generation completes
                // This is necessary to handle the MSDTC background thread used for
                // implicit commit.  Since we won't started another save until we've returned from
                // here, it's safe but a little clunky performance wise
                Session.ExplicitCommitTransaction();
            }
        }
        #endregion

        #region Update

        /// <summary>
        /// Updates one title, or every selected title in multi-edit. Suite hierarchy rows that no
        /// longer fit the chosen suite type are deleted first. The stored state is then re-read,
        /// merged with the edit and saved, followed by weight recalculation and alert processing.
        /// </summary>
        protected override void UpdateCore(int key, ApplicationEditModel model)
        {
            var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
            // This adapter for the single key is used only by the Clear* calls below; the save
            // works on a separate adapter read for all IDs being updated.
            SoftwareTitlePropertyAdapter propertyAdapter = adapterPersistence.GetPropertyAdapter(key);

            // When changing the SuiteEvidenceType, we need to delete the membership or evidence info from the title database
            switch (model.SuiteDetails.SuiteEvidenceType)
            {
                // A title that is no longer a suite loses both its memberships in other suites and
                // its own suite application evidence.
                case ApplicationSuiteEvidenceType.NotSuite:
                    ClearSuiteMembership(model.SoftwareTitleID, propertyAdapter);
                    ClearSuiteEvidence(model.SoftwareTitleID, propertyAdapter);
                    break;

                // A suite member keeps its memberships and only loses any suite application
                // evidence it defined.
                case ApplicationSuiteEvidenceType.IsSuiteMember:
                    ClearSuiteEvidence(model.SoftwareTitleID, propertyAdapter);
                    break;

                // A suite defined by evidence keeps its application evidence and only loses its
                // memberships in other suites.
                case ApplicationSuiteEvidenceType.SuiteEvidence:
                    ClearSuiteMembership(model.SoftwareTitleID, propertyAdapter);
                    break;

                // Any other suite type deletes nothing here.
                default:
                    break;
            }

            // In multi-edit every ID in model.Ids is updated together; otherwise only the key
            // passed in is updated, e.g. key 42 gives { 42 }.
            int[] updateIds = model.IsMultiEdit ? model.Ids : new[] { key };
            // The stored state of all IDs is read again and mapped into a plain model, so the
            // merge compares the edit against what is currently saved.
            SoftwareTitlePropertyAdapter existingApplicationAdapter = adapterPersistence.GetPropertyAdapter(updateIds);
            var existingApplication = new ApplicationEditModel();
            MapToModel(existingApplicationAdapter, existingApplication);
            List<ConcurrencyConflict> conflicts;
            // TryMerge compares the edited model against the freshly mapped stored copy; only a
            // successful merge lets anything from the edit be saved.
            if (Concurrency.TryMerge(model, model, existingApplication, out conflicts))
            {
                // Update propertyAdapter with all the non multi value properties
                MapToAdapter(model, existingApplication, existingApplicationAdapter);
                // Save the changes
                adapterPersistence.Save(ref existingApplicationAdapter, updateIds);
                // Weights are saved with the adapter as it stands after Save, so a version or
                // edition just created by that save can receive its weight.
                SaveEditionAndVersionOrder(model, existingApplicationAdapter);

                // Every installer evidence ID added or removed in this edit is passed on, in
                // addition to the evidence still linked to the title, so alerts are reprocessed
                // for links that were just dropped as well.
                var softwareTitleIds = new List<int>();
                softwareTitleIds.AddRange(model.InstallerEvidence.Added);
                softwareTitleIds.AddRange(model.InstallerEvidence.Removed);
                SaveNotifications(new[] { existingApplicationAdapter.SoftwareTitleID }, softwareTitleIds.ToArray());
                UpdateNotifications(model);
            }
            else
            {
                // A failed merge stops the update here. The suite hierarchy deletions made by the
                // switch above have already been written by then, while the adapter save has not
                // run.
                throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
            }
        }

        /// <summary>
        /// Saves the edition and version order.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void SaveEditionAndVersionOrder(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Version weights, then edition weights, are written before the stored procedure
            // re-checks up- and downgrades for the product. A null ProductID is passed to that
            // procedure as 0.
            UpdateVersionOrder(model, adapter);
            UpdateEditionOrder(model, adapter);
            UpdateVersionAndEdition(model.ProductID ?? 0);
        }

        /// <summary>
        /// Saves the notifications.
        /// </summary>
        /// <param name="softwareTitleIDs">The software title ids.</param>
        /// <param name="installerEvidenceIDs">The installer evidence.</param>
        private void SaveNotifications(int[] softwareTitleIDs, params int[] installerEvidenceIDs)
        {
            // Reprocesses alerts in two passes, first for the titles themselves and then for
            // installer evidence. The evidence set is every distinct installer evidence ID linked
            // to the titles, plus extra IDs not already in that set. E.g. titles { 7 } linked to
            // evidence { 3, 4 } with extra IDs { 4, 9 } gives [3, 4, 9].
            var evidences = new List<int>();
            // Title alerts are processed before the evidence query and whether or not any evidence
            // is found.
            DatabaseLayer.Procedures.ProcessAlertsForSoftwareTitles(softwareTitleIDs);

            var overlaps = (from stie in Session.Query<SoftwareTitleInstallerEvidence>()
                            where softwareTitleIDs.Contains(stie.SoftwareTitleID)
                            select stie.InstallerEvidenceID).Distinct().ToList();

            evidences.AddRangeIfNotNull(overlaps);

            // Extra IDs that are already linked are filtered out, so an ID present in both sources
            // is not passed twice.
            evidences.AddRangeIfNotNull(installerEvidenceIDs.Where(ev => !overlaps.Contains(ev)));

            // With no linked and no extra evidence, the evidence procedure is skipped; otherwise
            // all IDs go to it in one call as a single formatted list.
            if (evidences.Count() > 0)
            {
                Session.ExecuteProcedure("ProcessAlertsForSoftwareTitleEvidence", new object[] { (MultiEditHelper.FormatListOfIDs(evidences.ToArray())) });
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// A single delete goes through the same three-step path as a bulk delete.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            DeleteMultiple(new[] { key });
        }

        /// <summary>
        /// Deletes the titles by ID, then removes orphaned title properties, then runs the license
        /// product repair for missing current titles. The order puts the clean-up steps after the
        /// deletion they follow from.
        /// </summary>
        public void DeleteMultiple(int[] applicationIds)
        {
            DatabaseLayer.Procedures.SoftwareTitleDeleteByManySoftwareTitleIDs(applicationIds);
            DatabaseLayer.Procedures.SoftwareTitleRemoveOrphanedProperties();
            DatabaseLayer.Procedures.SoftwareLicenseProductRepairMissingCurrentSoftwareTitles();
        }
        #endregion

        #region Map of Views

        /// <summary>
        /// Maps a <see cref="SoftwareTitlePropertyAdapter"/> to its equivalent <see cref="ApplicationEditModel"/> for the User Interface Model.
        /// </summary>
        /// <param name="softwareTitlePropertyAdapter">The Model-Layer <see cref="SoftwareTitlePropertyAdapter"/>.</param>
        /// <param name="model">The User Interface <see cref="ApplicationEditModel"/> with changes.</param>
        protected virtual void MapToModel(SoftwareTitlePropertyAdapter softwareTitlePropertyAdapter, ApplicationEditModel model)
        {
            // General information comes first because it sets SoftwareTitleID, Installed,
            // VersionID and SoftwareLifeCycleID. The license step, the status check and the
            // end-of-support step below read these from the model.
            FillGeneralInformation(softwareTitlePropertyAdapter, model, m_enterpriseGroupsService);
            FillLicensesInformation(softwareTitlePropertyAdapter, model);
            FillComputerInformation(model);
            FillUsageInformation(softwareTitlePropertyAdapter, model);
            // Status starts as a copy of the action ID and may be adjusted by the install-count
            // check below; MapToAdapterGeneralInformation later writes Status back as the action
            // ID.
            model.Status = model.SoftwareTitleActionID;

            // A null default becomes 0 on the model; any value present, e.g. 3, is copied as is.
            if (!softwareTitlePropertyAdapter.SoftwareSuiteSummary.MinNumberAppsDefault.HasValue)
            {
                //set the number of installations to 0 if evidence is not defined. Otherwise biz logic set it to 1
                model.SuiteDetails.CurrentARLValue = 0;
            }
            else
            {
                model.SuiteDetails.CurrentARLValue = softwareTitlePropertyAdapter.SoftwareSuiteSummary.MinNumberAppsDefault;
            }

            // Installed is read from the adapter's title info by FillGeneralInformation, so this
            // check depends on that step having run.
            if (model.Installed > 0 && model.Status == 5)
            {
                //If an app is removed(status), it cannot automatically get installs.
                model.Status = 1;
            }

            // To determine the radio buttons on the screen. (1. group, 2. suite of applications, 3. suite of installations)
            if (softwareTitlePropertyAdapter.SoftwareSuiteSummary != null && softwareTitlePropertyAdapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences != null
                && softwareTitlePropertyAdapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences.Count > 0)
            {
                // Suite evidence wins over membership: a title whose suite summary lists any
                // application evidence is shown as a suite even if it also has memberships. Only
                // in that case is MinimumInstallations copied.
                model.SuiteDetails.MinimumInstallations = softwareTitlePropertyAdapter.SoftwareSuiteSummary.MinNumberApps;
                model.SuiteDetails.SuiteEvidenceType = ApplicationSuiteEvidenceType.SuiteEvidence;
            }
            else if (softwareTitlePropertyAdapter.SoftwareTitleMembership != null && softwareTitlePropertyAdapter.SoftwareTitleMembership.Count > 0)
            {
                // With no suite evidence, any membership entry makes the title a suite member.
                model.SuiteDetails.SuiteEvidenceType = ApplicationSuiteEvidenceType.IsSuiteMember;
            }
            else
            {
                // No suite evidence and no memberships, null collections included, gives NotSuite;
                // UpdateCore uses this type to decide which hierarchy rows to delete.
                model.SuiteDetails.SuiteEvidenceType = ApplicationSuiteEvidenceType.NotSuite;
            }

            model.SuiteDetails.IsSuiteTypeLocked = softwareTitlePropertyAdapter.IsSuiteTypeLocked;

            // Runs after general information because it reads SoftwareTitleID, VersionID and
            // SoftwareLifeCycleID from the model.
            FillEOSLInformation(model, softwareTitlePropertyAdapter);

            // Custom property values are loaded last, after every fixed field has been set.
            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, softwareTitlePropertyAdapter);
        }

        /// <summary>
        /// Gets the Software Application Actions collection.
        /// </summary>
        /// <returns>Collection of Software Application Actions.</returns>
        private NameIDInfoI18NCollection GetApplicationActionsCollection()
        {
            // Handle Status as an enum, but the order defined in DB
            return new NameIDInfoI18NCollection(this.DatabaseLayer.SoftwareTitleAction.GetAll());
        }

        /// <summary>
        /// Gets the managed license collection.
        /// </summary>
        /// <returns>Collection of names and IDs</returns>
        public NameIDInfoI18NCollection GetManagedLicenseCollection()
        {
            var col = new NameIDInfoI18NCollection();
            // The list is fixed rather than read from the database: ID 0 maps to Yes and ID 1 to
            // No, each with an invariant name and a localized display text.
            col.Add(new NameIDInfoI18N(0, "Yes", Resources.ApplicationEditPersistenceStrategy_Yes));
            col.Add(new NameIDInfoI18N(1, "No", Resources.ApplicationEditPersistenceStrategy_No));
            return col;
        }

        /// <summary>
        /// Fills the usage information.
        /// </summary>
        /// <param name="softwareTitlePropertyAdapter">The property adapter.</param>
        /// <param name="editModel">The edit model.</param>
        private void FillUsageInformation(SoftwareTitlePropertyAdapter softwareTitlePropertyAdapter, ApplicationEditModel editModel)
        {
            // The two monitoring flags are copied directly. Missing session and active-time counts
            // become 0, and a missing usage period becomes 1, so the model holds no nulls for
            // these.
            editModel.UsageDetails.NoOfHoursApplicationIsActive = softwareTitlePropertyAdapter.IsMonitoringActiveTime;
            editModel.UsageDetails.NoOfTimesApplicationStarts = softwareTitlePropertyAdapter.IsMonitoringSessions;
            editModel.UsageDetails.ApplicationStartedCount = softwareTitlePropertyAdapter.UsageSessions.GetValueOrDefault();
            editModel.UsageDetails.ApplicationActiveCount = softwareTitlePropertyAdapter.UsageActiveTime.GetValueOrDefault();
            editModel.UsageDetails.UsagePeriod = softwareTitlePropertyAdapter.UsagePeriod.HasValue ? softwareTitlePropertyAdapter.UsagePeriod.Value : 1;
        }

        /// <summary>
        /// Fills the computer information.
        /// </summary>
        /// <param name="editModel">The edit model.</param>
        private void FillComputerInformation(ApplicationEditModel editModel)
        {
            // Related computers start as an empty change set; nothing about computers is read from
            // the adapter.
            editModel.RelatedComputers = new ListChanges<int>();
            var helper = new ComplianceTenantSettingHelper(DatabaseLayer);
            // The container flag is a tenant setting read through the helper, not a property of
            // the title, so it is the same for every title loaded.
            editModel.ShowContainers = helper.GetSettingValueBool(223);
        }

        /// <summary>
        /// Fills the licenses information.
        /// </summary>
        /// <param name="softwareTitlePropertyAdapter">The property adapter.</param>
        /// <param name="editModel">The edit model.</param>
        private void FillLicensesInformation(SoftwareTitlePropertyAdapter softwareTitlePropertyAdapter, ApplicationEditModel editModel)
        {
            // Licenses are read by the model's SoftwareTitleID, which FillGeneralInformation has
            // already set; the result is ordered and numbered by MapToLicenseListModel.
            editModel.LicenseOrder = GetRelatedLicenses(editModel.SoftwareTitleID);
            // Whether licenses are auto-managed comes from the adapter's priority flag.
            // UpdateSoftwareLicensePriority reads this back to decide between null and explicit
            // priorities.
            editModel.SetLicensesAutoManaged(softwareTitlePropertyAdapter.AutoManageLicensePriority);
        }

        private void FillEOSLInformation(ApplicationEditModel editModel, SoftwareTitlePropertyAdapter legacyPropertyAdapter)
        {
            // The custom flag is always copied, but the custom end date only when the stored date
            // is not null, leaving the model's default otherwise.
            editModel.CustomEOSL.HasCustomSupport = legacyPropertyAdapter.SoftwareTitleEx.HasCustomEndOfSupportLife;
            if (!legacyPropertyAdapter.SoftwareTitleEx.IsCustomEndOfSupportLifeDateNull)
            {
                editModel.CustomEOSL.EndDate = legacyPropertyAdapter.SoftwareTitleEx.CustomEndOfSupportLifeDate;
            }

            // Points the list model at a table-valued function, with the title ID supplied for
            // {0}; the override has to be in place before the query that follows.
            Session.OverrideTableName<ApplicationEndOfSupportLifeListModel>("dbo.SimpleTable_ApplicationEndOfSupportLifeListModel({0})", editModel.SoftwareTitleID);

            editModel.EndOfSupportLifeList = Session.Query<ApplicationEndOfSupportLifeListModel>();

            if (editModel.VersionID != null)
            {
                // FillGeneralInformation sets VersionID to 0, not null, when the adapter has no
                // version, so in that case this branch runs and filters on version ID 0.
                editModel.ServicePackList = Session.Query<ApplicationServicePackListModel>().Where(sp => sp.SoftwareTitleVersionID == editModel.VersionID.Value);
            }
            else
            {
                // An empty list, not null, is used when no version ID is set.
                editModel.ServicePackList = new List<ApplicationServicePackListModel>();
            }

            if (editModel.SoftwareLifeCycleID != null)
            {
                // The life cycle record is loaded by key only when FillGeneralInformation found a
                // non-null life cycle ID; its availability dates are then copied to the model.
                var lifeCycleRecord = Session.GetObjectByKey<SoftwareLifeCycle>(editModel.SoftwareLifeCycleID);
                editModel.AvailabilityDate = lifeCycleRecord.AvailabilityDate;
                editModel.EndOfAvailabilityDate = lifeCycleRecord.EndOfAvailabilityDate;
            }
        }
        #endregion

        #region Related Licenses

        /// <summary>
        /// Gets the related licenses.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>collection of license props</returns>
        public IEnumerable<ApplicationLicenseConsumptionListModel> GetRelatedLicenses(int applicationId)
        {
            // Reads the title's related licenses through their own persistence class and converts
            // them; a null collection yields an empty list.
            SoftwareTitleRelatedLicensesPropertyAdapter relatedLicenses = new SoftwareTitleRelatedLicensesPersistence(this.DatabaseLayer).GetRelatedLicenses(applicationId);
            return MapToLicenseListModel(relatedLicenses.RelatedLicenses);
        }

        /// <summary>
        /// Gets the related licenses.
        /// </summary>
        /// <param name="licenses">The license list.</param>
        /// <param name="changes">Any new or removed ids</param>
        /// <returns>collection of license props</returns>
        public IEnumerable<ApplicationLicenseConsumptionListModel> GetRelatedLicenses(IEnumerable<ApplicationLicenseConsumptionListModel> licenses, ListChanges<int> changes)
        {
            // Applies screen changes to a license list. The list is sorted by current priority,
            // newly added IDs not already present are loaded and appended, removed IDs are
            // dropped, and priorities are renumbered from 1. E.g. [A p2, B p1] with C added and B
            // removed becomes [B, A, C], then [A, C], with A = 1 and C = 2.
            Ensure.ArgumentNotNull("licenses", licenses);
            Ensure.ArgumentNotNull("changes", changes);

            // Ensure we have sort the existing list
            licenses = licenses.OrderBy(lic => lic.LicensePriority).ToList();
            // These IDs come from the sorted list, so an added ID already in it is not loaded a
            // second time.
            var relatedLicenseIds = licenses.Select(lic => lic.LicenseId);
            // Add the new unincluded rules
            licenses = licenses.Concat(Session.GetObjectsByField<ApplicationLicenseConsumptionListModel>("LicenseId", changes.Added.Except(relatedLicenseIds))).ToList();

            // Find the ones to remove
            var removeIds = changes.Removed.ToDictionary(id => id);

            // Remove any used rules
            var licenseList = licenses.Where(lic => !removeIds.ContainsKey(lic.LicenseId)).ToList();

            // Recalculate the priorities
            var priority = 1;
            // The counter is captured by the lambda, so priorities follow list order with no gaps.
            licenseList.ForEach(lic => lic.LicensePriority = priority++);

            return licenseList;
        }

        private IEnumerable<ApplicationLicenseConsumptionListModel> MapToLicenseListModel(SoftwareTitleLicenseInfoCollection licenseInfoList)
        {
            // A missing collection maps to an empty list rather than null.
            if (licenseInfoList == null)
            {
                return new List<ApplicationLicenseConsumptionListModel>();
            }

            var priority = 1;
            // OrderBy is stable, so the second sort decides the order and equal priorities keep
            // the ID order from the first. E.g. (ID 9, p1), (ID 4, p2), (ID 2, p1) gives 2, 9, 4
            // with LicensePriority 1, 2, 3. ToList runs the Select once, so the numbering happens
            // one time.
            return licenseInfoList.OrderBy(license => license.SoftwareLicenseID).OrderBy(license => license.CompliancePriority).Select(license => new ApplicationLicenseConsumptionListModel
            {
                LicenseId = license.SoftwareLicenseID,
                LicensePriority = priority++,
                Name = license.LicenseName,
                LicenseType = license.LicenseType,
            }).ToList();
        }
        #endregion

        #region Map from Model

        private static void FillGeneralInformation(SoftwareTitlePropertyAdapter legacyPropertyAdapter, ApplicationEditModel editModel, IEnterpriseGroupsService enterpriseGroupsService)
        {
            // The adapter is checked before any of its members is read.
            Ensure.ArgumentNotNull("legacyPropertyAdapter", legacyPropertyAdapter);
            editModel.IsLocal = legacyPropertyAdapter.SoftwareTitleProduct.IsLocal;
            editModel.SoftwareTitleID = legacyPropertyAdapter.SoftwareTitleID;
            // A missing publisher gives an empty name and ID 0. When a publisher exists, the ID is
            // taken from the product's SoftwareTitlePublisherID rather than from the publisher
            // object.
            editModel.Publisher = legacyPropertyAdapter.SoftwareTitlePublisher == null ? string.Empty : legacyPropertyAdapter.SoftwareTitlePublisher.PublisherName;
            editModel.PublisherID = legacyPropertyAdapter.SoftwareTitlePublisher == null ? 0 : legacyPropertyAdapter.SoftwareTitleProduct.SoftwareTitlePublisherID;
            editModel.Product = legacyPropertyAdapter.SoftwareTitleProductName;
            // Product, version and edition follow the same pattern: a null object yields ID 0 and,
            // for version and edition, an empty name.
            editModel.ProductID = legacyPropertyAdapter.SoftwareTitleProduct == null ? 0 : legacyPropertyAdapter.SoftwareTitleProduct.SoftwareTitleProductID;
            editModel.Version = legacyPropertyAdapter.SoftwareTitleVersion == null ? string.Empty : legacyPropertyAdapter.SoftwareTitleVersion.VersionName;
            editModel.VersionID = legacyPropertyAdapter.SoftwareTitleVersion == null ? 0 : legacyPropertyAdapter.SoftwareTitleVersion.SoftwareTitleVersionID;
            editModel.Edition = legacyPropertyAdapter.SoftwareTitleEdition == null ? string.Empty : legacyPropertyAdapter.SoftwareTitleEdition.EditionName;
            editModel.EditionID = legacyPropertyAdapter.SoftwareTitleEdition == null ? 0 : legacyPropertyAdapter.SoftwareTitleEdition.SoftwareTitleEditionID;
            editModel.Name = legacyPropertyAdapter.SoftwareTitleName;
            // FullName is the publisher name plus the title name separated by a space, e.g. Pub
            // and Tool 2 give Pub Tool 2; with no publisher or an empty publisher name it is the
            // title name alone.
            editModel.FullName = legacyPropertyAdapter.SoftwareTitlePublisher == null || string.IsNullOrEmpty(legacyPropertyAdapter.SoftwareTitlePublisher.PublisherName)
                ? legacyPropertyAdapter.SoftwareTitleName
                : string.Format("{0} {1}", legacyPropertyAdapter.SoftwareTitlePublisher.PublisherName, legacyPropertyAdapter.SoftwareTitleName);
            editModel.SoftwareTitleActionID = legacyPropertyAdapter.SoftwareTitleActionID;
            editModel.OperatorManageStateID = legacyPropertyAdapter.SoftwareTitle.OperatorManageStateID;
            editModel.IsUpdatedByARL = legacyPropertyAdapter.SoftwareTitleInfo.UpdatedByARL;
            editModel.IsLocked = legacyPropertyAdapter.SoftwareTitleInfo.IsLocked;
            // Source has three outcomes. Updated by ARL and extended gives the extended resource,
            // updated by ARL alone gives the standard one, and anything else is reported as local.
            editModel.Source = legacyPropertyAdapter.SoftwareTitleInfo.UpdatedByARL
                ? legacyPropertyAdapter.SoftwareTitleInfo.Extended ? Resources.Evidence_WelrotecExtended : Resources.Evidence_Welrotec
                : Resources.Evidence_Local;
            editModel.Classification = legacyPropertyAdapter.SoftwareTitleClassificationID;
            editModel.Category = legacyPropertyAdapter.SoftwareTitleInfo.Category;
            editModel.Notes = legacyPropertyAdapter.Comments;
            editModel.WelrotecID = legacyPropertyAdapter.SoftwareTitleInfo.WelrotecID;
            // Dates come from the SoftwareTitleEOSL record only when the title is locked and the
            // current license reports EOSL data as available; otherwise the title's own date
            // fields are used. MapToAdapterGeneralInformation writes the model dates back to those
            // own fields.
            if (legacyPropertyAdapter.SoftwareTitleInfo.IsLocked && License.CurrentLicense.EOSLData.Available)
            {
                editModel.ReleaseDate = legacyPropertyAdapter.SoftwareTitleEOSL.ReleaseDateNullable;
                editModel.SupportedUntil = legacyPropertyAdapter.SoftwareTitleEOSL.SupportedUntilNullable;
                editModel.ExtendedSupportUntil = legacyPropertyAdapter.SoftwareTitleEOSL.ExtendedSupportUntilNullable;
                editModel.StartOfLifeDate = legacyPropertyAdapter.SoftwareTitleEOSL.StartOfLifeDateNullable;
                editModel.EndOfSalesDate = legacyPropertyAdapter.SoftwareTitleEOSL.EndOfSalesDateNullable;
                editModel.EndOfLifeDate = legacyPropertyAdapter.SoftwareTitleEOSL.EndOfLifeDateNullable;
            }
            else
            {
                editModel.ReleaseDate = legacyPropertyAdapter.SoftwareTitleReleaseDate;
                editModel.SupportedUntil = legacyPropertyAdapter.SoftwareTitleSupportedUntilDate;
                editModel.ExtendedSupportUntil = legacyPropertyAdapter.SoftwareTitleExtendedSupportUntilDate;
                editModel.StartOfLifeDate = legacyPropertyAdapter.SoftwareTitleStartOfLifeDate;
                editModel.EndOfSalesDate = legacyPropertyAdapter.SoftwareTitleEndOfSalesDate;
                editModel.EndOfLifeDate = legacyPropertyAdapter.SoftwareTitleEndOfLifeDate;
            }

            editModel.Installed = legacyPropertyAdapter.SoftwareTitleInfo.Installed;

            // Fill in the localized full path to the category
            editModel.Category = enterpriseGroupsService.GetGroupExPathI18N(legacyPropertyAdapter.Category.GroupID) ?? legacyPropertyAdapter.Category.Path;
            // The group ID is kept so that MapToAdapterGeneralInformation can rebuild the category
            // as a GroupEx reference on save.
            editModel.CategoryGroupExID = legacyPropertyAdapter.Category.GroupExID;

            // Fill in Software Life Cycle ID
            if (!legacyPropertyAdapter.SoftwareTitle.IsSoftwareLifeCycleIDNull)
            {
                // SoftwareLifeCycleID is only set when the stored value is not null; otherwise the
                // model keeps its existing value, and FillEOSLInformation skips the life cycle
                // lookup.
                editModel.SoftwareLifeCycleID = legacyPropertyAdapter.SoftwareTitle.SoftwareLifeCycleID;
            }
        }

        /// <summary>
        /// Takes a list of version's from the client and removes the changes.
        /// </summary>
        /// <param name="publisherId">The publisher id.</param>
        /// <param name="productId">The product id.</param>
        /// <param name="versions">The versions.</param>
        /// <param name="changes">The changes.</param>
        /// <returns>A new list with the changes gone.</returns>
        public IEnumerable<ApplicationVersionModel> UpdateVersions(int? publisherId, int? productId, IEnumerable<ApplicationVersionModel> versions, ListChanges<int, ApplicationVersionChangesModel> changes)
        {
            // Applies the latest version edit from the screen to the grouped version list. It
            // normalizes a flat list into priority groups and takes the last added change, or the
            // last updated one when none was added. It then selects the matching, hidden or newly
            // created version. With no changes the list is returned as given, or empty when null.
            Ensure.ArgumentNotNull("changes", changes);
            // Make sure new list is usable
            if (versions != null && versions.Any() && versions.First().Versions == null)
            {
                // A first entry with a null Versions list means the client sent a flat list, so it
                // is grouped by weight before anything else is done.
                versions = CreateVersionPriorityOrder(publisherId, productId, versions).ToList();
            }

            // Work out any update
            var changed = changes.Added;
            if (!changed.Any())
            {
                changed = changes.Updated;
            }

            if (changed.Any())
            {
                // Only the last change is applied; earlier entries in the same list are ignored.
                var updateVersion = changed.Last();

                IEnumerable<ApplicationVersionModel> matchingVersions = null;
                IEnumerable<ApplicationVersionModel> hiddenVersions = null;
                // Starts at 0, so when every weight is 0 or negative a new version gets weight 1.
                var highestWeight = 0.0;

                if (versions != null)
                {
                    foreach (var priority in versions)
                    {
                        // The Where queries are lazy. The first group in which a match is found is
                        // kept, and later groups only replace it while it is still empty.
                        if (matchingVersions == null || !matchingVersions.Any())
                        {
                            // Already have the matching versions, and nothing from this item, so we need a new list
                            matchingVersions = priority.Versions.Where(version => string.Compare(version.Name, updateVersion.Name, true) == 0);
                        }
                        
                        if (hiddenVersions == null || !hiddenVersions.Any())
                        {
                            // Already have the hidden versions, and nothing from this item, so we need a new list
                            hiddenVersions = priority.Versions.Where(version => version.VersionID == 0);
                        }

                        // Every version loses its selection and the highest weight across all
                        // groups is tracked, so at most one version ends up selected afterwards.
                        priority.Versions.ForEach(version =>
                        {
                            highestWeight = version.VersionWeight > highestWeight ? version.VersionWeight : highestWeight;
                            version.IsSelected = false;
                        });
                    }
                }

                // A case-insensitive name match, e.g. 7.1a against 7.1A, selects the first
                // matching version and nothing is created.
                if (matchingVersions != null && matchingVersions.Any())
                {
                    // We found the text -- select it
                    matchingVersions.First().IsSelected = true;
                }
                else if (!string.IsNullOrWhiteSpace(updateVersion.Name))
                {
                    // Check for a hidden item...
                    if (matchingVersions == null || !matchingVersions.Any())
                    {
                        // A hidden entry (VersionID 0) is reused before a new one is created; it
                        // takes the typed name, so the casing follows the input, and becomes the
                        // selection.
                        if (hiddenVersions != null && hiddenVersions.Any())
                        {
                            // Select the hidden version and update the name since the text may have different case
                            hiddenVersions.First().Name = updateVersion.Name;
                            hiddenVersions.First().IsSelected = true;
                        }
                        else
                        {
                            // The new version is local, selected, and weighted one above the
                            // highest weight seen, e.g. 3.0 when the existing groups weigh 1.0 and
                            // 2.0.
                            var newVersion = new ApplicationVersionModel
                            {
                                VersionID = 0, //Need to use the ID, so temporarily set to 0.
                                Name = updateVersion.Name,
                                PublisherID = publisherId.GetValueOrDefault(0),
                                ProductID = productId.GetValueOrDefault(0),
                                VersionWeight = highestWeight + 1,
                                IsLocal = true, 
                                IsSelected = true
                            };

                            // The new version gets its own group, placed first in the list.
                            // Existing groups follow in their old VersionPriority order, e.g. new
                            // group 1, then former groups 1 and 2 as 2 and 3.
                            var priorityGroup = new ApplicationVersionModel(newVersion.VersionWeight, 0)
                            {
                                VersionID = 0,
                                PublisherID = publisherId.GetValueOrDefault(0),
                                ProductID = productId.GetValueOrDefault(0),
                                VersionWeight = newVersion.VersionWeight,
                                IsLocal = newVersion.IsLocal
                            };
                            priorityGroup.Versions.Add(newVersion);

                            var newList = new List<ApplicationVersionModel> { priorityGroup };

                            if (versions != null)
                            {
                                newList.AddRange(versions.OrderBy(priority => priority.VersionPriority).ToList());
                            }

                            var priorityLevel = 1;
                            // Group priorities and the priorities inside each group are renumbered
                            // from 1 in list order.
                            newList.ForEach(priority =>
                            {
                                priority.VersionPriority = priorityLevel++;
                                var childPriorityLevel = 1;
                                priority.Versions.ForEach(childPriority => childPriority.VersionPriority = childPriorityLevel++);
                            });

                            versions = newList;
                        }
                    }
                }
            }

            // A null list is replaced by an empty one, so callers get a non-null result.
            if (versions == null)
            {
                versions = new List<ApplicationVersionModel>();
            }

            // Pass it on
            return versions;
        }

        /// <summary>
        /// Groups consecutive versions with equal weight into parent entries, numbering groups from
        /// 1 in input order. The input is not sorted first, so weights [1, 1, 2, 1] give three
        /// groups, {1, 1}, {2} and {1}, with priorities 1, 2 and 3. Each group takes IsLocal from
        /// its first version.
        /// </summary>
        private IEnumerable<ApplicationVersionModel> CreateVersionPriorityOrder(int? publisherId, int? productId, IEnumerable<ApplicationVersionModel> versions)
        {
            var newList = new List<ApplicationVersionModel>();
            ApplicationVersionModel currentVersion = null;
            var groupPriority = 1;

            foreach (var version in versions)
            {
                if (currentVersion == null || (version.VersionWeight != currentVersion.VersionWeight))
                {
                    currentVersion = new ApplicationVersionModel(version.VersionWeight, groupPriority++);
                    currentVersion.ProductID = productId.GetValueOrDefault(0);
                    currentVersion.PublisherID = publisherId.GetValueOrDefault(0);
                    currentVersion.IsLocal = version.IsLocal;
                    newList.Add(currentVersion);
                }

                // Even if it's a new group, we still need to save it...
                currentVersion.Versions.Add(version);
            }

            var priorityLevel = 1;
            // Group priorities are numbered 1, 2, 3 in list order, and the versions inside each
            // group are numbered from 1 in the order they were added.
            newList.ForEach(priority =>
            {
                priority.VersionPriority = priorityLevel++;
                var childPriorityLevel = 1;
                priority.Versions.ForEach(childPriority => childPriority.VersionPriority = childPriorityLevel++);
            });

            return newList;
        }

        /// <summary>
        /// Takes a list of edition's from the client and removes the changes.
        /// </summary>
        /// <param name="publisherId">The publisher id.</param>
        /// <param name="productId">The product id.</param>
        /// <param name="editions">The editions.</param>
        /// <param name="changes">The changes.</param>
        /// <returns>A new list with the changes gone.</returns>
        public IEnumerable<ApplicationEditionModel> UpdateEditions(int? publisherId, int? productId, IEnumerable<ApplicationEditionModel> editions, ListChanges<int, ApplicationEditionChangesModel> changes)
        {
            // Mirrors UpdateVersions for editions. It uses the same normalization and the same
            // choice of the last added or last updated change. It also keeps the same order of
            // preference: a case-insensitive match, then a hidden entry with EditionID 0, then a
            // newly created local edition.
            Ensure.ArgumentNotNull("changes", changes);
            // Make sure new list is usable
            if (editions != null && editions.Any() && editions.First().Editions == null)
            {
                editions = CreateEditionPriorityOrder(publisherId, productId, editions).ToList();
            }

            // Work out any update
            var changed = changes.Added;
            if (!changed.Any())
            {
                changed = changes.Updated;
            }

            if (changed.Any())
            {
                // As with versions, only the last change is applied.
                var updateEdition = changed.Last();

                IEnumerable<ApplicationEditionModel> matchingEditions = null;
                IEnumerable<ApplicationEditionModel> hiddenEditions = null;
                var highestWeight = 0.0;

                if (editions != null)
                {
                    foreach (var priority in editions)
                    {
                        if (matchingEditions == null || !matchingEditions.Any())
                        {
                            // Already have the matching editions, and nothing from this item, so we need a new list
                            matchingEditions = priority.Editions.Where(edition => string.Compare(edition.Name, updateEdition.Name, true) == 0);
                        }

                        if (hiddenEditions == null || !hiddenEditions.Any())
                        {
                            // Already have the hidden editions, and nothing from this item, so we need a new list
                            hiddenEditions = priority.Editions.Where(edition => edition.EditionID == 0);
                        }

                        priority.Editions.ForEach(edition =>
                        {
                            highestWeight = edition.EditionWeight > highestWeight ? edition.EditionWeight : highestWeight;
                            edition.IsSelected = false;
                        });
                    }
                }

                if (matchingEditions != null && matchingEditions.Any())
                {
                    // We found the text -- select it
                    matchingEditions.First().IsSelected = true;
                }
                else if (!string.IsNullOrWhiteSpace(updateEdition.Name))
                {
                    // Check for a hidden item...
                    if (matchingEditions == null || !matchingEditions.Any())
                    {
                        if (hiddenEditions != null && hiddenEditions.Any())
                        {
                            // Select the hidden edition and update the name since the text may have different case
                            hiddenEditions.First().Name = updateEdition.Name;
                            hiddenEditions.First().IsSelected = true;
                        }
                        else
                        {
                            // The new edition sits one weight above the highest one found, e.g.
                            // 5.0 when the largest existing weight is 4.0, and is placed in its
                            // own group ahead of all others.
                            var newEdition = new ApplicationEditionModel
                            {
                                EditionID = 0, //Need to use the ID, so temporarily set to 0.
                                Name = updateEdition.Name,
                                PublisherID = publisherId.GetValueOrDefault(0),
                                ProductID = productId.GetValueOrDefault(0),
                                EditionWeight = highestWeight + 1,
                                IsLocal = true, 
                                IsSelected = true
                            };

                            var priorityGroup = new ApplicationEditionModel(newEdition.EditionWeight, 0)
                            {
                                EditionID = 0,
                                PublisherID = publisherId.GetValueOrDefault(0),
                                ProductID = productId.GetValueOrDefault(0),
                                EditionWeight = newEdition.EditionWeight,
                                IsLocal = newEdition.IsLocal
                            };
                            priorityGroup.Editions.Add(newEdition);

                            var newList = new List<ApplicationEditionModel> { priorityGroup };

                            if (editions != null)
                            {
                                newList.AddRange(editions.OrderBy(priority => priority.EditionPriority).ToList());
                            }

                            var priorityLevel = 1;
                            newList.ForEach(priority =>
                            {
                                priority.EditionPriority = priorityLevel++;
                                var childPriorityLevel = 1;
                                priority.Editions.ForEach(childPriority => childPriority.EditionPriority = childPriorityLevel++);
                            });

                            editions = newList;
                        }
                    }
                }
            }

            if (editions == null)
            {
                editions = new List<ApplicationEditionModel>();
            }

            // Pass it on
            return editions;
        }

        /// <summary>
        /// Edition counterpart of CreateVersionPriorityOrder: consecutive editions with equal
        /// weight share one group, and groups and their members are numbered from 1 in input order.
        /// </summary>
        private IEnumerable<ApplicationEditionModel> CreateEditionPriorityOrder(int? publisherId, int? productId, IEnumerable<ApplicationEditionModel> editions)
        {
            var newList = new List<ApplicationEditionModel>();
            ApplicationEditionModel currentEdition = null;
            var groupPriority = 1;

            foreach (var edition in editions)
            {
                if (currentEdition == null || (edition.EditionWeight != currentEdition.EditionWeight))
                {
                    currentEdition = new ApplicationEditionModel(edition.EditionWeight, groupPriority++);
                    currentEdition.ProductID = productId.GetValueOrDefault(0);
                    currentEdition.PublisherID = publisherId.GetValueOrDefault(0);
                    currentEdition.IsLocal = edition.IsLocal;
                    newList.Add(currentEdition);
                }

                // Even if it's a new group, we still need to save it...
                currentEdition.Editions.Add(edition);
            }

            var priorityLevel = 1;
            newList.ForEach(priority =>
            {
                priority.EditionPriority = priorityLevel++;
                var childPriorityLevel = 1;
                priority.Editions.ForEach(childPriority => childPriority.EditionPriority = childPriorityLevel++);
            });

            return newList;
        }

        /// <summary>
        /// Maps a <see cref="ApplicationEditModel"/> from the view to an existing <see cref="SoftwareTitlePropertyAdapter"/>.
        /// </summary>
        /// <param name="model">The View <see cref="ApplicationEditModel"/> with changes from the Application edit screen.</param>
        /// <param name="existingApplication">The View <see cref="ApplicationEditModel"/> from before the change.</param>
        /// <param name="adapter">The existing <see cref="SoftwareTitlePropertyAdapter"/>.</param>
        protected virtual void MapToAdapter(ApplicationEditModel model, ApplicationEditModel existingApplication, SoftwareTitlePropertyAdapter adapter)
        {
            // Maps the edit back onto the adapter in a fixed order: license priorities, usage,
            // suite minimum, general fields, evidence and membership collections, custom
            // properties, then the custom end-of-support values. Each evidence mapper only appends
            // change entries when its list reports changes, so untouched collections on the
            // adapter stay as they were.
            adapter.AutoManageLicensePriority = model.GetLicensesAutoManaged();
            // The existing application decides which licenses are queued for removal: those in its
            // LicenseOrder but not in the edited one.
            UpdateSoftwareLicensePriority(adapter, model, existingApplication);

            // Manage Software Usage
            adapter.IsMonitoringSessions = model.UsageDetails.NoOfTimesApplicationStarts;
            adapter.UsageSessions = model.UsageDetails.ApplicationStartedCount;
            adapter.UsageActiveTime = model.UsageDetails.ApplicationActiveCount;
            adapter.IsMonitoringActiveTime = model.UsageDetails.NoOfHoursApplicationIsActive;
            adapter.UsagePeriod = model.UsageDetails.UsagePeriod;
            if (model.SuiteDetails.SuiteEvidenceType == ApplicationSuiteEvidenceType.SuiteEvidence)
            {
                // The minimum number of apps is only written back for suite-evidence titles; for
                // other suite types the stored value is left as it was.
                adapter.SoftwareSuiteSummary.MinNumberApps = model.SuiteDetails.MinimumInstallations;
            }

            MapToAdapterGeneralInformation(model, adapter);

            MapToAdapterInstallerEvidence(model, adapter);
            MapToAdapterAccessEvidence(model, adapter);
            MapToAdapterFileEvidence(model, adapter);
            MapToAdapterCustomProperties(model, adapter);
            MapToAdapterWMIEvidence(model, adapter);
            MapToAdapterSuiteEvidence(model, adapter);
            MapToAdapterSuiteMemberEvidence(model, adapter);

            // EOSL properties
            adapter.SoftwareTitleEx.HasCustomEndOfSupportLife = model.CustomEOSL.HasCustomSupport;
            // The custom end date is assigned whether or not HasCustomSupport is set.
            adapter.SoftwareTitleEx.CustomEndOfSupportLifeDateNullable = model.CustomEOSL.EndDate;
        }

        private void MapToAdapterGeneralInformation(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            #region ModifiedProperties
            // Add the changed properties to the property adapter so it knows what to do when it's converted into database objects to save.
            var modifiedPropertyList = adapter.ModifiedProperties.ToList();

            // For Publisher up we have 3 situations to deal with. 
            // This first block is for if we are COMPLETELY replacing the Publisher
            // - Client is saying "This is new Publisher with this new name"
            // - We will process PublisherName as the new value to check if it already exists
            // 1. We have SoftwareTitlePublisher -> null or ID = 0 - we're viewing an NC so we never had one. No Publisher ID, supplied a Name
            if (adapter.SoftwareTitlePublisher == null || (model.PublisherID.GetValueOrDefault() == 0 || string.IsNullOrWhiteSpace(model.Publisher)))
            {
                // A new publisher object is built from the name when the adapter has none, when
                // the model's publisher ID is 0 or null, or when the name is blank; a null name
                // becomes an empty string.
                adapter.SoftwareTitlePublisher = model.Publisher != null ? new SoftwareTitlePublisher(model.Publisher) : new SoftwareTitlePublisher(string.Empty);
            }
            else
            {
                // Otherwise the adapter's publisher object is kept and receives the model's ID and
                // name, with its modify state set as well.
                adapter.SoftwareTitlePublisher.SoftwareTitlePublisherID = model.PublisherID.GetValueOrDefault(0);
                adapter.SoftwareTitlePublisher.PublisherName = model.Publisher;
                adapter.SoftwareTitlePublisher.ModifyState = (GalveTix.Database.API.DatabaseObject.ModifyStates)3;
            }

            // The adapter property name is only listed as modified when the model reports a
            // change, either single-valued or in the multi-valued sense used by multi-edit.
            if (model.HasPropertyChanged("Publisher") || model.HasMultiValuedPropertyChanged("Publisher"))
            {
                modifiedPropertyList.Add("SoftwareTitlePublisher");
            }

            // For Product up we have 3 situations to deal with. (Identical to the Publisher 3 sitations but more variable names.
            // This first block is for if we are COMPLETELY replacing the Product
            // - Client is saying "This is Product with this new name"
            // - We will process ProductName as the new value (Version is new, or an existing but hidden one is taken out of the hidden list)
            // 1. We have SoftwareTitleProduct -> null or ID = 0 - we don't have a Product ID (typically it's new and we're viewing Absent one!
            if (adapter.SoftwareTitleProduct == null || model.ProductID.GetValueOrDefault() == 0 || string.IsNullOrWhiteSpace(model.Product))
            {
                // This will exist if the client sets it (the product), but as the updated place holder
                adapter.SoftwareTitleProduct = new SoftwareTitleProductInfo { ProductName = model.Product ?? string.Empty };
            }
            else
            {
                // Same rule as the publisher: the existing product object keeps its identity and
                // receives the model's ID and name.
                adapter.SoftwareTitleProduct.SoftwareTitleProductID = model.ProductID.GetValueOrDefault(0);
                adapter.SoftwareTitleProduct.ProductName = model.Product;     // This will exist if the client sets it (the product), but as the updated place holder
                adapter.SoftwareTitleProduct.ModifyState = (GalveTix.Database.API.DatabaseObject.ModifyStates)3;
            }

            if (model.HasPropertyChanged("Product") || model.HasMultiValuedPropertyChanged("Product"))
            {
                modifiedPropertyList.Add("SoftwareTitleProduct");
            }

            // The database routine finds the Variant because we saved off the valid Product ID when we set all the ID's above!
            if (adapter.SoftwareTitleVersion == null || string.IsNullOrWhiteSpace(model.Version))
            {
                // The version is replaced by a fresh object when the adapter has none or the
                // model's version text is blank. In both cases the name is then set, with null
                // becoming an empty string.
                adapter.SoftwareTitleVersion = new SoftwareTitleVersion();
            }
            adapter.SoftwareTitleVersion.VersionName = model.Version ?? string.Empty;

            if (model.HasPropertyChanged("Version") || model.HasMultiValuedPropertyChanged("Version"))
            {
                modifiedPropertyList.Add("SoftwareTitleVersion");
            }

            // The database routine finds the Edition because we saved off the valid Product ID when we set all the ID's above!
            if (adapter.SoftwareTitleEdition == null || string.IsNullOrWhiteSpace(model.Edition))
            {
                // Editions follow the same rule as versions.
                adapter.SoftwareTitleEdition = new SoftwareTitleEdition();
            }
            adapter.SoftwareTitleEdition.EditionName = model.Edition ?? string.Empty;

            if (model.HasPropertyChanged("Edition") || model.HasMultiValuedPropertyChanged("Edition"))
            {
                modifiedPropertyList.Add("SoftwareTitleEdition");
            }

            // The list was a copy, so the collected names only reach the adapter when it is
            // assigned back here.
            adapter.ModifiedProperties = modifiedPropertyList.ToArray();
            #endregion

            // The chained assignment also replaces a null model name with an empty string on the
            // model itself.
            adapter.SoftwareTitleName = model.Name = model.Name ?? string.Empty;
            adapter.SoftwareTitleActionID = model.SoftwareTitleActionID;
            adapter.SoftwareTitleActionID = model.Status;
            adapter.SoftwareTitleClassificationID = model.Classification;
            // A missing title info object is created so that the category and install count below
            // can be written.
            if (adapter.SoftwareTitleInfo == null)
            {
                adapter.SoftwareTitleInfo = new SoftwareTitleInfo();
            }

            adapter.SoftwareTitle.OperatorManageStateID = model.OperatorManageStateID;
            // A null category is stored as an empty string.
            adapter.SoftwareTitleInfo.Category = model.Category ?? string.Empty;
            adapter.Comments = model.Notes;
            adapter.SoftwareTitleReleaseDate = model.ReleaseDate;
            adapter.SoftwareTitleSupportedUntilDate = model.SupportedUntil;
            adapter.SoftwareTitleExtendedSupportUntilDate = model.ExtendedSupportUntil;
            adapter.SoftwareTitleStartOfLifeDate = model.StartOfLifeDate;
            adapter.SoftwareTitleEndOfSalesDate = model.EndOfSalesDate;
            adapter.SoftwareTitleEndOfLifeDate = model.EndOfLifeDate;
            adapter.SoftwareTitleInfo.Installed = model.Installed;
            // The category becomes a GroupEx holding only the group ID when the model has one, and
            // null otherwise.
            adapter.Category = !string.IsNullOrEmpty(model.CategoryGroupExID) ? new GroupEx { GroupExID = model.CategoryGroupExID } : null;
        }

        /// <summary>
        /// Updates the version order.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void UpdateVersionOrder(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Orders and weights all versions, then saves only weight updates. These cover local
            // versions that already have an ID, plus the model's version when it has no ID in the
            // list but now has IDs on the adapter.
            var updated = CalculateVersionOrder(model, adapter);

            // We should only have records to update here (no inserts)
            var versions = new SoftwareTitleVersionCollection(updated.Where(version => version.VersionID > 0 && version.IsLocal).Select(version => new SoftwareTitleVersion
            {
                SoftwareTitleProductID = version.ProductID,
                SoftwareTitleVersionID = version.VersionID,
                VersionName = version.Name,
                VersionWeight = version.VersionWeight,
                ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update
            }).ToList<SoftwareTitleVersion>());

            // A list entry with VersionID 0 counts as the model's version when the model's
            // VersionID is also 0 or the names are equal. It is written under the adapter's
            // version and product IDs, and only when both are non-zero, e.g. after CreateCore's
            // save has assigned them.
            versions.AddRange(updated.Where(version =>
                (version.VersionID == 0 && (version.VersionID == model.VersionID || version.Name == model.Version))
                && (adapter.SoftwareTitleVersion.SoftwareTitleVersionID != 0 
                && adapter.SoftwareTitleVersion.SoftwareTitleProductID != 0))
                .Select(version =>
                {
                    //create SoftwareTitleVersion for the new item to update
                    return new SoftwareTitleVersion
                    {
                        SoftwareTitleProductID = adapter.SoftwareTitleVersion.SoftwareTitleProductID,
                        SoftwareTitleVersionID = adapter.SoftwareTitleVersion.SoftwareTitleVersionID,
                        VersionName = version.Name,
                        VersionWeight = version.VersionWeight,
                        ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update
                    };
                }));

            // Save the weights, if needed...
            DatabaseLayer.SoftwareTitleVersion.SaveAll(versions);
        }

        /// <summary>
        /// Updates the edition order.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void UpdateEditionOrder(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Same as UpdateVersionOrder for editions. Existing local editions get their new
            // weights, and the entry for a newly saved edition is written under the adapter's
            // edition and product IDs once both are non-zero.
            var updated = CalculateEditionOrder(model, adapter);

            // We should only have records to update here (no inserts)
            var editions = new SoftwareTitleEditionCollection(updated.Where(edition => edition.EditionID > 0 && edition.IsLocal).Select(edition => new SoftwareTitleEdition
            {
                SoftwareTitleProductID = edition.ProductID,
                SoftwareTitleEditionID = edition.EditionID,
                EditionName = edition.Name,
                EditionWeight = edition.EditionWeight,
                ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update
            }).ToList<SoftwareTitleEdition>());

            // Matching uses a model EditionID of 0 or the edition name, as for versions.
            editions.AddRange(updated.Where(edition =>
                (edition.EditionID == 0 && (edition.EditionID == model.EditionID || edition.Name == model.Edition))
                &&
                (adapter.SoftwareTitleEdition.SoftwareTitleEditionID != 0 
                && adapter.SoftwareTitleEdition.SoftwareTitleProductID != 0))
                .Select(edition =>
                {
                    //create SoftwareTitleEdition for the new item to update
                    return new SoftwareTitleEdition
                    {
                        SoftwareTitleProductID = adapter.SoftwareTitleEdition.SoftwareTitleProductID,
                        SoftwareTitleEditionID = adapter.SoftwareTitleEdition.SoftwareTitleEditionID,
                        EditionName = edition.Name,
                        EditionWeight = edition.EditionWeight,
                        ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update
                    };
                }));

            // Save the weights, if needed...  
            DatabaseLayer.SoftwareTitleEdition.SaveAll(editions);
        }

        /// <summary>
        /// Calculates the version order.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        public List<ApplicationVersionModel> CalculateVersionOrder(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Reorder all the children to ensure they're current (and ready)
            var versions = model.VersionOrder.OrderByDescending(vo => vo.VersionPriority).SelectMany(vo => vo.Versions.OrderBy(v => v.Name, Comparer<string>.Create((a, b) => StrCmpLogicalW(a, b)))).ToList();

            // The flattened list runs from the group with the highest EditionPriority-style
            // number, here VersionPriority, down to group 1, so group 1, which UpdateVersions
            // gives the highest new weight, ends up last. Within a group, names are sorted so that
            // digit runs compare as numbers, e.g. 2.9 before 2.10. Local weights are then placed
            // between the external weights around them.
            CalculateLocalVersionWeights(versions);

            // Versions present on the adapter but absent from the model are inserted by weight and
            // name, and local weights are recalculated only when something was inserted.
            if (MergeAdditionalVersions(versions, adapter))
            {
                // Add any adapter changes... (will This include things other people did? The UI still doesn't refresh!)
                CalculateLocalVersionWeights(versions);
            }

            // Returns the list with local weights rewritten; external weights are left unchanged.
            return versions;
        }

        /// <summary>
        /// This code only works in Windows and only with the .Net Standard.  It's also
        /// horribly inflexible because it doesn't put control over the Culture in our hands.
        /// E.g. The defaults could easily change and break our UI.
        /// https://msdn.microsoft.com/en-us/library/bb773619(v=vs.85).aspx#190_justifying_digits
        /// It also doesn't sort correctly so 6.0 always come before 6.0.0!
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);

        /// <summary>
        /// Calculates the edition order.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        public List<ApplicationEditionModel> CalculateEditionOrder(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Reorder all the children to ensure they're current (and ready)
            var editions = model.EditionOrder.OrderByDescending(eo => eo.EditionPriority).SelectMany(eo => eo.Editions.OrderBy(e => e.Name,Comparer<string>.Create((a,b) => StrCmpLogicalW(a, b)))).ToList();

            // Edition counterpart: groups are taken from the highest EditionPriority number down
            // and names are sorted digit-aware within each group. Local weights are recomputed
            // before the merge and again after it when editions were merged.
            CalculateLocalEditionWeights(editions);

            if (MergeAdditionalEditions(editions, adapter))
            {
                // Add any adapter changes... (will This include things other people did? The UI still doesn't refresh!)
                CalculateLocalEditionWeights(editions);
            }

            return editions;
        }

        /// <summary>
        /// Splits a list into alternating runs of items that pass and fail the predicate, keeping
        /// order, e.g. [L, L, E, L, E, E] gives [L, L], [E], [L], [E, E]. Each pass of the loop
        /// removes at least the first item, because that item starts either a passing run or a
        /// failing one, so the loop ends. An empty input yields no runs.
        /// </summary>
        private IEnumerable<List<T>> SplitGroups<T>(IEnumerable<T> items, Func<T, bool> predicate)
        {
            var itemList = items.ToList();
            while (itemList.Any())
            {
                var group = itemList.TakeWhile(predicate).ToList();
                if (group.Any())
                {
                    itemList = itemList.Skip(group.Count).ToList();
                    yield return group;
                }

                var groupTwo = itemList.TakeWhile(i => !predicate(i)).ToList();
                if (groupTwo.Any())
                {
                    itemList = itemList.Skip(groupTwo.Count).ToList();
                    yield return groupTwo;
                }
            }
        }

        /// <summary>
        /// Calculates the local weights.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="isLocal">The is local predicate.</param>
        /// <param name="getWeight">The get weight function.</param>
        /// <param name="setWeight">The set weight action.</param>
        private void CalculateLocalWeights<T>(List<T> items, Func<T, bool> isLocal, Func<T, double> getWeight, Action<T, double> setWeight)
        {
            // Spreads a run of n items evenly and strictly between two bounds with step (end −
            // start) / (n + 1); e.g. start 2, end 5 and two items give 3 and 4.
            Action<List<T>, double, double> setWeights = (group, startWeight, endWeight) =>
            {
                var delta = (endWeight - startWeight) / (group.Count + 1);
                var currentWeight = startWeight;
                group.ForEach(v =>
                {
                    currentWeight += delta;
                    setWeight(v, currentWeight);
                });
            };

            List<T> previousLocalPriority = null;
            List<T> previousExternalPriority = null;
            // Each local run is held until the next external run is seen. Its lower bound is then
            // the previous external run's highest weight and its upper bound the next external
            // run's lowest weight. External items' weights are not changed.
            foreach (var priorityGroup in SplitGroups(items, isLocal))
            {
                if (isLocal(priorityGroup.First()))
                {
                    previousLocalPriority = priorityGroup;
                    continue;
                }

                if (previousLocalPriority != null)
                {
                    // A local run at the very start has no lower neighbour, so it gets one step of
                    // 1 per item below the next external minimum; e.g. two locals before an
                    // external run starting at 10 get start 7, end 10 and weights 8 and 9.
                    var startWeight = previousExternalPriority != null
                        ? previousExternalPriority.Select(getWeight).Max()
                        : priorityGroup.Select(getWeight).Min() - previousLocalPriority.Count - 1;
                    var endWeight = priorityGroup.Select(getWeight).Min();
                    setWeights(previousLocalPriority, startWeight, endWeight);
                    previousLocalPriority = null;
                }

                previousExternalPriority = priorityGroup;
            }

            // A trailing local run is placed above the last external maximum, or above 0 when the
            // list has no external items, in steps of 1; e.g. three locals after maximum 10 get
            // 11, 12 and 13.
            if (previousLocalPriority != null)
            {
                var startWeight = previousExternalPriority != null ? previousExternalPriority.Select(getWeight).Max() : 0;
                var endWeight = startWeight + previousLocalPriority.Count + 1;
                setWeights(previousLocalPriority, startWeight, endWeight);
            }
        }

        /// <summary>
        /// Calculates the local version weights.
        /// </summary>
        /// <param name="versions">The versions.</param>
        private void CalculateLocalVersionWeights(List<ApplicationVersionModel> versions)
        {
            CalculateLocalWeights(versions, v => v.IsLocal, v => v.VersionWeight, (v, weight) => v.VersionWeight = weight);
        }

        /// <summary>
        /// Calculates the local edition weights.
        /// </summary>
        /// <param name="editions">The editions.</param>
        private void CalculateLocalEditionWeights(List<ApplicationEditionModel> editions)
        {
            CalculateLocalWeights(editions, e => e.IsLocal, e => e.EditionWeight, (e, weight) => e.EditionWeight = weight);
        }

        /// <summary>
        /// Calculates the local weights.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="itemsToMerge">The items To merge.</param>
        /// <param name="getName">The get name function.</param>
        /// <param name="getWeight">The get weight function.</param>
        /// <returns>True if items where merged, false if not</returns>
        private bool MergeAdditionalWeights<T>(List<T> items, List<T> itemsToMerge, Func<T, string> getName, Func<T, double> getWeight)
        {
            // Inserts each extra item at its sorted position, comparing weight first and name,
            // digit-aware, on ties. BinarySearch returns either the index of an equal item or the
            // bitwise complement of the insertion point, so ~i turns a negative result back into a
            // position. The search assumes the list is already ordered by this same comparison.
            // Returns true when at least one item was inserted and false for an empty merge list.
            if (itemsToMerge.Any())
            {
                foreach (var v in itemsToMerge)
                {
                    var i = items.BinarySearch(v, Comparer<T>.Create((i1, i2) =>
                    {
                        var result = getWeight(i1).CompareTo(getWeight(i2));
                        if (result == 0)
                        {
                            result = StrCmpLogicalW(getName(i1), getName(i2));
                        }
                        return result;
                    }));
                    items.Insert(i < 0 ? ~i : i, v);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the additional versions.
        /// </summary>
        /// <param name="versions">The versions.</param>
        /// <param name="adapter">The adapter.</param>
        private bool MergeAdditionalVersions(List<ApplicationVersionModel> versions, SoftwareTitlePropertyAdapter adapter)
        {
            // Known IDs are those already in the list plus the adapter's current version, so only
            // the adapter's other versions are merged. When the list holds an entry with ID 0,
            // adapter versions with ID 0 are skipped too.
            var knownVersions = new HashSet<int>(versions.Select(v => v.VersionID));
            if (adapter.SoftwareTitleVersion != null)
            {
                knownVersions.Add(adapter.SoftwareTitleVersion.SoftwareTitleVersionID);
            }

            // Each extra version keeps its stored weight and local flag, so the following weight
            // pass treats it like any other entry.
            var additionalVersions = adapter.SoftwareTitleVersionList.Where(v => !knownVersions.Contains(v.SoftwareTitleVersionID))
                .Select(v => new ApplicationVersionModel 
                { 
                    ProductID = v.SoftwareTitleProductID, 
                    VersionID = v.SoftwareTitleVersionID, 
                    Name = v.VersionName, 
                    VersionWeight = v.VersionWeight,
                    IsLocal = v.IsLocal
                })
                .ToList();

            return this.MergeAdditionalWeights(versions, additionalVersions, v => v.Name, v => v.VersionWeight);
        }

        /// <summary>
        /// Merges the additional editions.
        /// </summary>
        /// <param name="editions">The editions.</param>
        /// <param name="adapter">The adapter.</param>
        private bool MergeAdditionalEditions(List<ApplicationEditionModel> editions, SoftwareTitlePropertyAdapter adapter)
        {
            // Same selection as for versions, using edition IDs and the adapter's current edition.
            var knownEditions = new HashSet<int>(editions.Select(e => e.EditionID));
            if (adapter.SoftwareTitleEdition != null)
            {
                knownEditions.Add(adapter.SoftwareTitleEdition.SoftwareTitleEditionID);
            }

            var additionalEditions = adapter.SoftwareTitleEditionList.Where(e => !knownEditions.Contains(e.SoftwareTitleEditionID))
                .Select(e => new ApplicationEditionModel
                {
                    ProductID = e.SoftwareTitleProductID,
                    EditionID = e.SoftwareTitleEditionID,
                    Name = e.EditionName,
                    EditionWeight = e.EditionWeight,
                    IsLocal = e.IsLocal
                })
                .ToList();

            return this.MergeAdditionalWeights(editions, additionalEditions, e => e.Name, e => e.EditionWeight);
        }

        /// <summary>
        /// Updates the version and edition of the software titles after changing weights
        /// </summary>
        /// <param name="productID">The product ID.</param>
        private void UpdateVersionAndEdition(int productID)
        {
            // Runs once per product after weights are saved; a product ID of 0 reaches the
            // procedure when the model had no product ID.
            Session.ExecuteProcedure("dbo.SoftwareTitleCheckUpDowngradeVersionAndEditionAfterWeightChangeByProductID", new object[] { productID });
        }

        /// <summary>
        /// Maps to adapter installer evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterInstallerEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Only edits with changes touch the collection. Added IDs become links and removed IDs
            // become links flagged Remove, all tied to the model's SoftwareTitleID, and they are
            // appended to whatever links the adapter already holds.
            if (model.InstallerEvidence.HasChanges())
            {
                if (adapter.InstallerEvidenceInfos == null)
                {
                    adapter.InstallerEvidenceInfos = new InstallerEvidenceSoftwareTitleLinkInfoCollection();
                }

                foreach (var addedId in model.InstallerEvidence.Added)
                {
                    var linkInfo = new InstallerEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, addedId);
                    adapter.InstallerEvidenceInfos.Add(linkInfo);
                }

                foreach (var removedId in model.InstallerEvidence.Removed)
                {
                    var linkInfo = new InstallerEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, removedId);
                    linkInfo.Remove = true;
                    adapter.InstallerEvidenceInfos.Add(linkInfo);
                }
            }
        }

        /// <summary>
        /// Maps to adapter access evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterAccessEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Access evidence uses the same add and remove-flag pattern as installer evidence.
            if (model.AccessEvidence.HasChanges())
            {
                if (adapter.AccessEvidenceInfos == null)
                {
                    adapter.AccessEvidenceInfos = new AccessEvidenceSoftwareTitleLinkInfoCollection();
                }

                foreach (var addedId in model.AccessEvidence.Added)
                {
                    var linkInfo = new AccessEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, addedId);
                    adapter.AccessEvidenceInfos.Add(linkInfo);
                }

                foreach (var removedId in model.AccessEvidence.Removed)
                {
                    var linkInfo = new AccessEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, removedId);
                    linkInfo.Remove = true;
                    adapter.AccessEvidenceInfos.Add(linkInfo);
                }
            }
        }

        /// <summary>
        /// Maps to adapter file evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterFileEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // File evidence links also carry their existence rule. Added links take the rule from
            // the item, removals are flagged Remove, and updated items produce links in Update
            // state with their new rule. Both the rule info and its link collection are created
            // when missing.
            if (model.FileEvidence.HasChanges())
            {
                if (adapter.FileEvidenceExistenceRuleInfo == null)
                {
                    adapter.FileEvidenceExistenceRuleInfo = new FileEvidenceExistenceRuleInfo();
                }

                if (adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks == null)
                {
                    adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks = new FileEvidenceSoftwareTitleLinkInfoCollection();
                }

                foreach (var newItem in model.FileEvidence.Added)
                {
                    var linkInfo = new FileEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, newItem.FileEvidenceID);
                    linkInfo.EvidenceExistenceRuleID = newItem.ExistenceRule;

                    adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks.Add(linkInfo);
                }

                foreach (var removedItem in model.FileEvidence.Removed)
                {
                    var linkInfo = new FileEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, removedItem.FileEvidenceID);
                    linkInfo.Remove = true;

                    adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks.Add(linkInfo);
                }

                foreach (var updatedItem in model.FileEvidence.Updated)
                {
                    var linkInfo = new FileEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, updatedItem.FileEvidenceID);
                    linkInfo.EvidenceExistenceRuleID = updatedItem.ExistenceRule;
                    linkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update;

                    adapter.FileEvidenceExistenceRuleInfo.FileEvidenceSoftwareTitleLinks.Add(linkInfo);
                }
            }
        }

        /// <summary>
        /// Maps to adapter wmi evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterWMIEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // WMI evidence differs from the other evidence mappers in marking removals through
            // ModifyState Delete instead of a Remove flag.
            if (model.WMIEvidence.HasChanges())
            {
                if (adapter.WMIEvidenceInfos == null)
                {
                    adapter.WMIEvidenceInfos = new WMIEvidenceSoftwareTitleLinkInfoCollection();
                }

                foreach (var addedId in model.WMIEvidence.Added)
                {
                    var linkInfo = new WMIEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, addedId);
                    adapter.WMIEvidenceInfos.Add(linkInfo);
                }

                foreach (var removedId in model.WMIEvidence.Removed)
                {
                    var linkInfo = new WMIEvidenceSoftwareTitleLinkInfo(model.SoftwareTitleID, removedId);
                    linkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Delete;
                    adapter.WMIEvidenceInfos.Add(linkInfo);
                }
            }
        }

        /// <summary>
        /// Maps to adapter suite evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterSuiteEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Suite application evidence is only mapped when the list has changes and the title is
            // set to SuiteEvidence, so edits left over under another suite type are not saved.
            // Added entries pointing at the title itself are skipped. Adds, removes and updates
            // map to Create, Delete and Update states, with Required becoming IsMandatory.
            if (model.SuiteEvidence.HasChanges() && model.SuiteDetails.SuiteEvidenceType == ApplicationSuiteEvidenceType.SuiteEvidence)
            {
                if (adapter.SoftwareSuiteSummary == null)
                {
                    adapter.SoftwareSuiteSummary = new SoftwareSuiteSummary();
                }

                if (adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences == null)
                {
                    adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences = new SoftwareSuiteAppEvidenceInfoCollection();
                }

                foreach (var addedItem in model.SuiteEvidence.Added)
                {
                    if (addedItem.SoftwareTitleID != model.SoftwareTitleID)
                    {
                        var addLinkInfo = new SoftwareSuiteAppEvidenceInfo(addedItem.SoftwareTitleID);
                        addLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Create;
                        addLinkInfo.IsMandatory = addedItem.Required;

                        adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences.Add(addLinkInfo);
                    }
                }

                foreach (var removedItem in model.SuiteEvidence.Removed)
                {
                    var removeLinkInfo = new SoftwareSuiteAppEvidenceInfo(removedItem.SoftwareTitleID);
                    removeLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Delete;

                    adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences.Add(removeLinkInfo);
                }

                foreach (var updatedItem in model.SuiteEvidence.Updated)
                {
                    var updateLinkInfo = new SoftwareSuiteAppEvidenceInfo(updatedItem.SoftwareTitleID);
                    updateLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update;
                    updateLinkInfo.IsMandatory = updatedItem.Required;

                    adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences.Add(updateLinkInfo);
                }
            }
        }

        /// <summary>
        /// Maps to adapter suite member evidence.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="adapter">The adapter.</param>
        private void MapToAdapterSuiteMemberEvidence(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // Memberships are handled like suite evidence but only when the title is set to
            // IsSuiteMember; an added entry for the title itself is skipped.
            if (model.SuiteMemberEvidence.HasChanges() && model.SuiteDetails.SuiteEvidenceType == ApplicationSuiteEvidenceType.IsSuiteMember)
            {
                if (adapter.SoftwareTitleMembership == null)
                {
                    adapter.SoftwareTitleMembership = new SoftwareTitleMembershipInfoCollection();
                }

                foreach (var addedItem in model.SuiteMemberEvidence.Added)
                {
                    if (addedItem.SoftwareTitleID != model.SoftwareTitleID)
                    {
                        var addedLinkInfo = new SoftwareTitleMembershipInfo(addedItem.SoftwareTitleID);
                        addedLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Create;
                        addedLinkInfo.IsMandatory = addedItem.Required;

                        adapter.SoftwareTitleMembership.Add(addedLinkInfo);
                    }
                }

                foreach (var removedItem in model.SuiteMemberEvidence.Removed)
                {
                    var removedLinkInfo = new SoftwareTitleMembershipInfo(removedItem.SoftwareTitleID);
                    removedLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Delete;

                    adapter.SoftwareTitleMembership.Add(removedLinkInfo);
                }

                foreach (var updatedItem in model.SuiteMemberEvidence.Updated)
                {
                    var updateLinkInfo = new SoftwareTitleMembershipInfo(updatedItem.SoftwareTitleID);
                    updateLinkInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update;
                    updateLinkInfo.IsMandatory = updatedItem.Required;

                    adapter.SoftwareTitleMembership.Add(updateLinkInfo);
                }
            }
        }

        private void MapToAdapterCustomProperties(ApplicationEditModel model, SoftwareTitlePropertyAdapter adapter)
        {
            // handle the custom properties
            adapter.SoftwareTitlePropertyValueCollection = new SoftwareTitlePropertyValueCollection();
            // Values are taken from the model's custom property dictionary keyed by property name.
            IDictionary<string, object> properties = model.GetCustomProperties();

            // Every defined custom property is loaded, and only those present in the model and
            // reported as changed produce a value. Each is written in Update state with its value
            // converted to a string, null becoming empty. The collection is replaced first, so
            // values from an earlier mapping do not carry over.
            IEnumerable<SoftwareTitleProperty> allCustomProperties = Session.GetAllObjects<SoftwareTitleProperty>();
            foreach (var customproperty in allCustomProperties)
            {
                if (properties.ContainsKey(customproperty.PropertyName) && model.HasPropertyChanged(customproperty.PropertyName))
                {
                    var newPropertyValue = new SoftwareTitlePropertyValue();

                    newPropertyValue.SoftwareTitlePropertyID = customproperty.SoftwareTitlePropertyID;
                    newPropertyValue.PropertyValue = model.GetPropertyValue(customproperty.PropertyName).ConvertTo<string>() ?? string.Empty;
                    newPropertyValue.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update;
                    adapter.SoftwareTitlePropertyValueCollection.Add(newPropertyValue);
                }
            }
        }

        /// <summary>
        /// Updates the software license priority.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="model">The model.</param>
        /// <param name="existingApplication">The existing application.</param>
        private void UpdateSoftwareLicensePriority(SoftwareTitlePropertyAdapter adapter, ApplicationEditModel model, ApplicationEditModel existingApplication)
        {
            // Builds a child adapter of related licenses to go with the title. E.g. stored order
            // {A, B, C} and edited order {C, A, D} gives C and A as updates, D as a create and B
            // as a removal.
            var adapterRels = new SoftwareTitleRelatedLicensesPropertyAdapter(model.SoftwareTitleID, true);
            adapterRels.RelatedLicenses = new SoftwareTitleLicenseInfoCollection();
            var originalLicenses = existingApplication.LicenseOrder.ToDictionary(lic => lic.LicenseId);
            foreach (var licInfo in model.LicenseOrder)
            {
                // An existing link keeps its license key and reason and is updated; a missing link
                // is created with no key and reason ID 1.
                var license = DatabaseLayer.SoftwareTitleLicense.GetBySoftwareTitleIDSoftwareLicenseID(model.SoftwareTitleID, licInfo.LicenseId);
                var stlInfo = new SoftwareTitleLicenseInfo
                    {
                        SoftwareLicenseID = licInfo.LicenseId,
                        LicenseKeyValue = license != null ? license.LicenseKeyValue : null,
                        SoftwareTitleLicenseReasonID = license != null ? license.SoftwareTitleLicenseReasonID : 1,
                        ModifyState = license != null ? GalveTix.Database.API.DatabaseObject.ModifyStates.Update : GalveTix.Database.API.DatabaseObject.ModifyStates.Create
                    };

                // Auto-managed licenses get a null compliance priority; otherwise the position
                // from the edited order is stored, e.g. D above gets 3.
                if (model.GetLicensesAutoManaged())
                {
                    // In the auto case, set CompliancePriority in the database to null
                    stlInfo.IsCompliancePriorityNull = true;
                }
                else
                {
                    stlInfo.CompliancePriority = licInfo.LicensePriority;
                }

                adapterRels.RelatedLicenses.Add(stlInfo);
            }

            // Any removes processed here
            var modifiedLicenses = model.LicenseOrder.ToDictionary(lic => lic.LicenseId);
            // Removals are licenses in the stored order but not in the edited one; ToDictionary on
            // the edited order requires each license ID to occur only once.
            foreach (var licInfo in existingApplication.LicenseOrder.Where(lic => !modifiedLicenses.ContainsKey(lic.LicenseId)))
            {
                var stlInfo = new SoftwareTitleLicenseInfo();
                stlInfo.SoftwareLicenseID = licInfo.LicenseId;
                stlInfo.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Update;
                stlInfo.Remove = true;
                adapterRels.RelatedLicenses.Add(stlInfo);
            }

            // The child adapter is appended to the title adapter's modified children rather than
            // saved directly here.
            adapter.ModifiedChildPropertyAdapters.Add(adapterRels);
        }

        /// <summary>
        /// Returns false for null or 0 and true for any other value, negative IDs included.
        /// </summary>
        private static bool IsValidId(int? id)
        {
            if (!id.HasValue || id.GetValueOrDefault() == 0 || id.GetValueOrDefault() == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Misc Public

        /// <summary>
        /// Returns true when a title with the given publisher, product, version and edition names
        /// and manage state exists and is a different application, or reports ID 0. Returns false
        /// when none is found or the match is the application itself. E.g. a match with ID 12 gives
        /// false when checked for application 12 and true for application 30.
        /// </summary>
        public bool IsApplicationNameExists(string applicationName, int applicationID, string publisher, string product, string version, string edition, int operatorManageStateID)
        {
            var returnValue = true;

            var softwareTitle = DatabaseLayer.Procedures.SoftwareTitleGetByPublisherNameProductNameVersionNameEditionName(publisher, product, version, edition, operatorManageStateID);

            if (softwareTitle != null)
            {
                if (softwareTitle.SoftwareTitleID != applicationID || softwareTitle.SoftwareTitleID == 0)
                    returnValue = false;
            }

            return !returnValue;
        }
        #endregion

        #region Refresh Application Model
        /// <summary>
        /// Refreshes the application model.
        /// </summary>
        /// <param name="application">The application.</param>
        protected override void RefreshModelCore(ApplicationEditModel application)
        {
            var adapterPersistence = new SoftwareTitleAdapterPersistence(DatabaseLayer);
            if (application.SoftwareTitleID == 0)
            {
                application.SoftwareTitleID = 0;
            }
            SoftwareTitlePropertyAdapter softwareTitlePropertyAdapter = adapterPersistence.GetPropertyAdapter(application.SoftwareTitleID);
            MapToModel_Volatile(softwareTitlePropertyAdapter, application);
        }

        private void MapToModel_Volatile(SoftwareTitlePropertyAdapter softwareTitlePropertyAdapter, ApplicationEditModel application)
        {
            Ensure.ArgumentNotNull("softwareTitlePropertyAdapter", softwareTitlePropertyAdapter);
            Ensure.ArgumentNotNull("application", application);
        }

        private StringWithKey<T> UpdateProperty<T>(T key, NameIDInfoI18NCollection items, StringWithKey<T> oldValue = null)
        {
            return new StringWithKey<T>(oldValue != null ? oldValue.Key : key, items);
        }

        /// <summary>
        /// The suite detail where the independent applications are defined, like Microsoft Visio LOB Application Partner (SKU),
        /// need to remove membership from removed members title ids.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        private void ClearSuiteMembership(int childSoftwareTitleID, SoftwareTitlePropertyAdapter adapter)
        {
            // Removes this title's memberships in other suites. Hierarchy rows are read by child
            // ID, each membership on the adapter names a parent, and the matching (parent, child)
            // row is marked deleted. Memberships without a stored row are skipped.
            var softwareTitleHierarchies = this.DatabaseLayer.Procedures.SoftwareTitleHierarchyGetManyByChildSoftwareTitleID(new int[] { childSoftwareTitleID });
            var modifiedHierarchies = new SoftwareTitleHierarchyCollection();
            var modifiedTitleIDs = new List<int>();
            foreach (var membership in adapter.SoftwareTitleMembership)
            {
                var sth = softwareTitleHierarchies.Lookup(membership.SoftwareTitleID, childSoftwareTitleID);
                if (sth != null)
                {
                    sth.Delete();
                    modifiedHierarchies.Add(sth);
                    modifiedTitleIDs.Add(membership.SoftwareTitleID);
                }
            }

            // Only when rows were deleted are they saved and the affected parent suites
            // recalculated for operator manage state and minimum number of apps.
            if (modifiedTitleIDs.Count > 0)
            {
                this.DatabaseLayer.SoftwareTitleHierarchy.SaveAll(modifiedHierarchies);
                this.DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(modifiedTitleIDs.ToArray());
                this.DatabaseLayer.Procedures.SoftwareTitleSuiteRecalculateMinNumberApps(modifiedTitleIDs.ToArray());
            }
        }

        /// <summary>
        /// The suite detail where the applications evidences are defined, like Microsoft Office Enterprise(SKU), need to remove suite evidences when suite type is changed.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        private void ClearSuiteEvidence(int parentSoftwareTitleID, SoftwareTitlePropertyAdapter adapter)
        {
            var modifiedHierarchies = new SoftwareTitleHierarchyCollection();
            // Removes the suite's own application evidence. Rows are read by parent ID and each
            // evidence entry names a child, so the lookup key is (parent, child) as in
            // ClearSuiteMembership but from the other side.
            var softwareTitleHierarchies = this.DatabaseLayer.Procedures.SoftwareTitleHierarchyGetManyByParentSoftwareTitleID(new int[] { parentSoftwareTitleID });
            var modifiedTitleIDs = new List<int>();
            foreach (var evidence in adapter.SoftwareSuiteSummary.SoftwareSuiteAppEvidences)
            {
                var sth = softwareTitleHierarchies.Lookup(parentSoftwareTitleID, evidence.SoftwareTitleID);
                if (sth != null)
                {
                    sth.Delete();
                    modifiedHierarchies.Add(sth);
                    modifiedTitleIDs.Add(evidence.SoftwareTitleID);
                }
            }
            // Deleted rows are saved and the child titles recalculated for operator manage state;
            // the minimum-apps recalculation used for memberships is not run here.
            if (modifiedTitleIDs.Count > 0)
            {
                this.DatabaseLayer.SoftwareTitleHierarchy.SaveAll(modifiedHierarchies);
                this.DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(modifiedTitleIDs.ToArray());
            }
        }

        /// <summary>
        /// Unlinks installer evidence from a title. Stored links are read, the overlapping
        /// applications are listed, and links for the requested evidence IDs are marked deleted;
        /// the changes are then saved and alerts reprocessed.
        /// </summary>
        public void UnlinkInstallerEvidence(int softwareTitleId, int[] installerEvidenceIds)
        {
            var modifiedTitleIDs = new List<int>();
            var deletedEvidences = this.DatabaseLayer.Procedures.InstallerEvidenceInfoGetManyBySoftwareTitle(this.DatabaseLayer.SoftwareTitleInstallerEvidence, new int[] { softwareTitleId });

            // The overlap list is read before any link is deleted, so it reflects the title's
            // overlaps as they were before this unlink.
            Session.OverrideTableName<OverlappingApplicationsListModel>("dbo.List_OverlappingApplications({0})", softwareTitleId);
            var currentOverlaps = Session.Query<OverlappingApplicationsListModel>().Select(oa => oa.OverlappingSoftwareTitleID).ToList();

            foreach (var ev in installerEvidenceIds)
            {
                // Evidence IDs with no stored link for this title are ignored; the list named
                // modifiedTitleIDs collects evidence IDs here, not title IDs.
                var deleted = deletedEvidences.Lookup(softwareTitleId, ev);
                if (deleted != null)
                {
                    deleted.Delete();
                    modifiedTitleIDs.Add(ev);
                }
            }

            // The save, recalculation and alert steps run only when at least one link was marked
            // and the title had overlapping applications; with no overlaps the marked deletions
            // are not saved by this method.
            if (modifiedTitleIDs.Count > 0 && currentOverlaps.Count > 0)
            {
                this.DatabaseLayer.SoftwareTitleInstallerEvidence.SaveAll(deletedEvidences);
                this.DatabaseLayer.Procedures.InstallerEvidenceRecalculateOperatorManageState(modifiedTitleIDs.ToArray());
                // Alerts are reprocessed for the overlapping titles, with the unlinked evidence
                // IDs added so that they are covered even though their links to this title are
                // gone.
                SaveNotifications(currentOverlaps.ToArray(), modifiedTitleIDs.ToArray());
            }
        }

        #endregion
    }
}
