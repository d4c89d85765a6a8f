/*
 * Loads, creates, updates and deletes installer evidence records, and links them to software
 * titles. A load copies the stored fields into a view model, then adds status, source and, for
 * existing records, notifications. Create and update map the model back onto the adapter inside a
 * session transaction. The save itself runs through DoSave, which also rewrites the title links,
 * sets the ignored flag and reprocesses alerts. The bulk assign, unassign, ignore and recover
 * methods change the links or flags first, then call SaveNotifications so the alert procedures see
 * the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Properties;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    public class InstallerEvidencePersistenceStrategy : DynamicPersistenceStrategy<InstallerEvidencePropertiesModel>
    {
        public InstallerEvidencePersistenceStrategy(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer)
        {
        }

        /// <summary>
        /// Asks for the adapter with id 0, the same id CreateCore uses for a new record. Unlike
        /// LoadCore, it does not load notifications.
        /// </summary>
        protected override InstallerEvidencePropertiesModel LoadEmptyCore(int? type)
        {
            InstallerEvidencePersistence p = new InstallerEvidencePersistence(DatabaseLayer);
            InstallerEvidencePropertyAdapter result = p.GetPropertyAdapter(0);
            var model = new InstallerEvidencePropertiesModel();
            MapToModel(result, model);
            LoadInstallerEvidenceStatus(model);
            return model;
        }

        /// <summary>
        /// Derives display status from the evidence list row and the link table. Model.Ignored is
        /// inverted against the stored flag: a stored Ignored of true becomes 0, and false becomes
        /// 1. UpdateStatus reverses this.
        /// </summary>
        private void LoadInstallerEvidenceStatus(InstallerEvidencePropertiesModel model)
        {
            InstallerEvidenceListModel evidenceRec = GetInstallerEvidenceList(model.InstallerEvidenceId);

            bool assigned = GetAssignedStatus(model.InstallerEvidenceId);

            // With no list row, the evidence is shown as local, inactive, unassigned and not
            // ignored (Ignored = 1). The assigned lookup above is not used in this case.
            if (evidenceRec == null)
            {
                model.Active = Resources.Evidence_Status_No;
                model.Assigned = Resources.Evidence_Status_No;
                model.Ignored = 1;
                model.IsLocal = true;
                model.Source = Resources.Evidence_Local;
            }
            else
            {
                model.Active = (evidenceRec.Active) ? Resources.Evidence_Status_Yes : Resources.Evidence_Status_No;
                model.Ignored = (evidenceRec.Ignored) ? 0 : 1;
                model.Assigned = (assigned) ? Resources.Evidence_Status_Yes : Resources.Evidence_Status_No;
                model.Matches = evidenceRec.Matches;
                model.IsLocal = false;


                // Only these three CustomSource values set Source. Any other value leaves Source
                // unset and IsLocal false.
                if (evidenceRec.CustomSource == CustomSource.WelrotecExtended)
                {
                    model.Source = Resources.Evidence_WelrotecExtended;
                    return;
                }
                if (evidenceRec.CustomSource == CustomSource.Welrotec)
                {
                    model.Source = Resources.Evidence_Welrotec;
                    return;
                }
                if (evidenceRec.CustomSource == CustomSource.Local)
                {
                    model.IsLocal = true;
                    model.Source = Resources.Evidence_Local;
                    return;
                }
            }

        }

        /// <summary>
        /// Does the same as LoadEmptyCore for the given key, and also fills Notifications from the
        /// alert procedure.
        /// </summary>
        protected override InstallerEvidencePropertiesModel LoadCore(int key)
        {
            InstallerEvidencePersistence p = new InstallerEvidencePersistence(DatabaseLayer);
            InstallerEvidencePropertyAdapter result = p.GetPropertyAdapter(key);
            InstallerEvidencePropertiesModel model = new InstallerEvidencePropertiesModel();
            MapToModel(result, model);
            LoadInstallerEvidenceStatus(model);
            LoadNotifications(model);
            return model;
        }

        /// <summary>
        /// Deletes directly through the session by key array, while DeleteCore removes a single id
        /// through the database layer.
        /// </summary>
        public void DeleteMultiple(int[] keys)
        {
            Session.DeleteObjectsByKey<InstallerEvidence>(keys);
        }

        protected override void DeleteCore(int key)
        {
            DatabaseLayer.InstallerEvidence.RemoveByID(key);
        }

        /// <summary>
        /// Passes 0 as both the adapter id and the save key, so Save returns the new id, which
        /// DoSave writes back into the model.
        /// </summary>
        protected override void CreateCore(InstallerEvidencePropertiesModel model)
        {
            using (Session.DoTransaction())
            {
                InstallerEvidencePersistence p = new InstallerEvidencePersistence(DatabaseLayer);
                InstallerEvidencePropertyAdapter props = p.GetPropertyAdapter(0);
                MapToAdapter(model, props);

                DoSave(p, model, props, 0);
                ((Session) Session).ExplicitCommitTransaction();
            }
        }

        /// <summary>
        /// Re-reads the stored record and its status inside the transaction, so the merge compares
        /// the incoming model against current data.
        /// </summary>
        protected override void UpdateCore(int key, InstallerEvidencePropertiesModel model)
        {
            using (Session.DoTransaction())
            {

                InstallerEvidencePersistence p = new InstallerEvidencePersistence(DatabaseLayer);

                InstallerEvidencePropertyAdapter internalAdapter = p.GetPropertyAdapter(model.InstallerEvidenceId);
                var internalModel = new InstallerEvidencePropertiesModel();
                MapToModel(internalAdapter, internalModel);
                LoadInstallerEvidenceStatus(internalModel);

                List<ConcurrencyConflict> conflicts;
                if (Concurrency.TryMerge(model, model, internalModel, out conflicts))
                {
                    MapToAdapter(model, internalAdapter);
                    DoSave(p, model, internalAdapter, key);
                    ((Session) Session).ExplicitCommitTransaction();
                    return;
                }

                // When the merge reports conflicts, nothing is saved and the explicit commit is
                // skipped, so the caller gets this exception.
                throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
            }
        }

        private void LoadNotifications(InstallerEvidencePropertiesModel model)
        {
            // Passes the single evidence id of the model. The rows come back as AlertInfo and are
            // turned into notification models.
            var alertSummary = Session.GetObjectsFromSproc<AlertInfo>("dbo.GetAlertsBySoftwareTitleEvidenceIds", model.InstallerEvidenceId);
            model.Notifications = NotificationModel.FillNotifications(alertSummary);
        }

        /// <summary>
        /// Order matters here. Save must supply the id before the links and flags can be written.
        /// The links must be written before SaveNotifications, so its link query sees titles that
        /// were just added. Removed titles are no longer linked, so they are passed in explicitly
        /// through alertlist.
        /// </summary>
        protected virtual void DoSave(InstallerEvidencePersistence legacyPersistence, InstallerEvidencePropertiesModel model, InstallerEvidencePropertyAdapter adapter, params int[] keys)
        {
            model.InstallerEvidenceId = legacyPersistence.Save(ref adapter, keys);
            UpdateRelatedApplicationLinks(model);
            UpdateStatus(new[] {model.InstallerEvidenceId}, model.Ignored);
            var alertlist = new List<int>();
            alertlist.AddRange(model.Applications.Added);
            alertlist.AddRange(model.Applications.Removed);
            SaveNotifications(new int[]{model.InstallerEvidenceId}, alertlist.ToArray());
            UpdateNotifications(model);
        }

        /// <summary>
        /// Processes alerts for the evidences, then for every software title linked to them now,
        /// plus any passed title not already among those. Example: evidence 5 is linked to titles
        /// {10, 11}, and {11, 12} is passed. Titles 10, 11 and 12 are processed. Called with no
        /// titles, it covers only the current links.
        /// </summary>
        private void SaveNotifications(int[] installerEvidenceIds, params  int[] softwareTitleIds)
        {
            var ids = new List<int>();
            Session.ExecuteProcedure("dbo.ProcessAlertsForSoftwareTitleEvidence", MultiEditHelper.FormatListOfIDs(installerEvidenceIds));
            
            var results = Session.Query<SoftwareTitleInstallerEvidence>().Where(ie => installerEvidenceIds.Contains(ie.InstallerEvidenceID)).Select(ie=>ie.SoftwareTitleID).ToList();
            ids.AddRangeIfNotNull(results);
            ids.AddRangeIfNotNull(softwareTitleIds.Where(st => results.Contains(st) == false));
            // Skips the title procedure when there is nothing to process.
            if (ids.Count() > 0)
            {
                Session.ExecuteProcedure("dbo.ProcessAlertsForSoftwareTitles",MultiEditHelper.FormatListOfIDs(ids.ToArray()));
            }
        }

        /// <summary>
        /// Copies only id, display name, version, publisher and type. Status fields come from
        /// LoadInstallerEvidenceStatus.
        /// </summary>
        protected virtual void MapToModel(InstallerEvidencePropertyAdapter adapter, InstallerEvidencePropertiesModel model)
        {
            model.InstallerEvidenceId = adapter.InstallerEvidenceID;
            model.Name = adapter.DisplayName;
            model.Version = adapter.Version;
            model.Publisher = adapter.Publisher;
            model.Type = adapter.InstallerEvidenceTypeID;
        }

        private InstallerEvidenceListModel GetInstallerEvidenceList(int Id)
        {
            var result = Session.Query<InstallerEvidenceListModel>().Where(ie => ie.InstallerEvidenceId == Id).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Evidence counts as assigned if at least one software title link row references it.
        /// </summary>
        private bool GetAssignedStatus(int Id)
        {
            if (Session.Query<SoftwareTitleInstallerEvidence>().Count(stfe => stfe.InstallerEvidenceID == Id) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The display name is written back only for local evidence, so a non-local record keeps
        /// its stored name. A null version or publisher is stored as an empty string.
        /// </summary>
        protected virtual void MapToAdapter(InstallerEvidencePropertiesModel model, InstallerEvidencePropertyAdapter adapter)
        {
            adapter.InstallerEvidenceID = model.InstallerEvidenceId;
            if (model.IsLocal)
            {
                adapter.DisplayName = model.Name;
            }
            adapter.Version = (model.Version == null) ? "" : model.Version;
            adapter.Publisher = (model.Publisher == null) ? "" : model.Publisher;
            adapter.InstallerEvidenceTypeID = model.Type;
        }

        /// <summary>
        /// Does nothing unless the Applications change set has additions or removals.
        /// </summary>
        private void UpdateRelatedApplicationLinks(InstallerEvidencePropertiesModel model)
        {
            if (model.Applications.HasChanges())
            {
                var refreshlist = new List<int>();
                // Mark our changes
                SoftwareTitleInstallerEvidenceCollection collection = DatabaseLayer.Procedures.SoftwareTitleInfoGetManyByInstallerEvidence(DatabaseLayer.SoftwareTitleInstallerEvidence, model.InstallerEvidenceId);
                foreach (int added in model.Applications.Added)
                {
                    refreshlist.Add(added);
                    collection.Add(new SoftwareTitleInstallerEvidence(added, model.InstallerEvidenceId));
                }
                // Remove many-to-many series records
                foreach (int removed in model.Applications.Removed)
                {
                    refreshlist.Add(removed);
                    // A removal with no matching link is skipped, but its title is still
                    // recalculated.
                    SoftwareTitleInstallerEvidence evidence = collection.Lookup(removed,model.InstallerEvidenceId);
                    if (evidence != null)
                        evidence.Delete();
                }
                // Make the changes to the collection permanent
                DatabaseLayer.SoftwareTitleInstallerEvidence.SaveAll(collection);

                // Both sides are recalculated: this evidence, and every title that was added or
                // removed.
                DatabaseLayer.Procedures.InstallerEvidenceRecalculateOperatorManageState(new []{model.InstallerEvidenceId});
                DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(refreshlist.ToArray());
            }
        }

        private void UpdateStatus(int[] evidenceIds, int ignored)
        {
            // Model value 0 means ignored, so 0 sets the column to true and any other value sets
            // it to false.
            DatabaseLayer.Procedures.InstallerEvidenceSetIgnoredColumnOnMany(evidenceIds, ignored == 0 ? true : false);
        }

        /// <summary>
        /// Links every given evidence to every given title. Pairs that already exist are skipped.
        /// Example: evidences {1, 2} and title {7}, where (7, 1) already exists, adds only (7, 2).
        /// </summary>
        public void AssignEvidence(int[] evidenceIds, int[] softwareTitleIds)
        {
            using (Session.DoTransaction())
            {
                // All existing pairs for the evidences are fetched once, before the loop. A pair
                // added in the loop is not added to this collection.
                SoftwareTitleInstallerEvidenceCollection pairs = DatabaseLayer.Procedures.SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs(evidenceIds);
                int evidenceId, softwareTitleId;
                for (var j = 0; j < evidenceIds.Length; j++)
                {
                    evidenceId = evidenceIds[j];
                    for (var i = 0; i < softwareTitleIds.Length; i++)
                    {
                        softwareTitleId = softwareTitleIds[i];
                        SoftwareTitleInstallerEvidence pair = pairs.Lookup(softwareTitleId, evidenceId);
                        // Split up because each installer can have multiple software titles associated with it, so we also test for null
                        if (pair == null)
                        {
                            Session.ExecuteProcedure("dbo.SoftwareTitleInstallerEvidenceAdd", softwareTitleId, evidenceId);
                        }
                    }
                }
                DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(softwareTitleIds);
                DatabaseLayer.Procedures.InstallerEvidenceRecalculateOperatorManageState(evidenceIds);
                ((Session)Session).ExplicitCommitTransaction();
            }
            // Runs after the commit, outside the transaction, so alert processing sees the
            // committed links.
            SaveNotifications(evidenceIds, softwareTitleIds);

        }

        /// <summary>
        /// Collects the distinct titles linked to the evidences before removal. After removal, the
        /// link query in SaveNotifications can no longer find them.
        /// </summary>
        public void UnassignEvidence(int[] evidenceIds)
        {
            var refreshlist = new List<int>();
            using (Session.DoTransaction())
            {
                SoftwareTitleInstallerEvidenceCollection pairs = DatabaseLayer.Procedures.SoftwareTitleInstallerEvidenceGetAllByManyInstallerEvidenceIDs(evidenceIds);
                foreach (SoftwareTitleInstallerEvidence pair in pairs)
                {
                    if (refreshlist.Contains(pair.SoftwareTitleID) == false)
                    {
                        refreshlist.Add(pair.SoftwareTitleID);
                    }
                }
                // The procedure clears the links by evidence id. The recalculations and alert
                // processing that follow use the titles gathered above.
                DatabaseLayer.Procedures.SoftwareTitleInstallerEvidenceRemoveAllLocalByManyInstallerEvidenceIDs(evidenceIds);
                DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(refreshlist.ToArray());
                DatabaseLayer.Procedures.InstallerEvidenceRecalculateOperatorManageState(evidenceIds);
                ((Session)Session).ExplicitCommitTransaction();
            }
            SaveNotifications(evidenceIds, refreshlist.ToArray());

        }

        /// <summary>
        /// Not wrapped in a transaction. The flag is set first, and alerts are then reprocessed for
        /// the evidences and their linked titles.
        /// </summary>
        public void IgnoreEvidence(int[] evidenceIds)
        {
            DatabaseLayer.Procedures.InstallerEvidenceSetIgnoredColumnOnMany(evidenceIds, true);
            SaveNotifications(evidenceIds);
        }

        /// <summary>
        /// Mirrors IgnoreEvidence, clearing the ignored column instead of setting it.
        /// </summary>
        public void RecoverEvidence(int[] evidenceIds)
        {
            DatabaseLayer.Procedures.InstallerEvidenceSetIgnoredColumnOnMany(evidenceIds, false);
            SaveNotifications(evidenceIds);
        }
    }
}
