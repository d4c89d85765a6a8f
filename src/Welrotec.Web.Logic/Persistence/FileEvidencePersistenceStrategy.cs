/*
 * Loads, creates, updates and deletes file evidence for the web layer by wrapping the legacy
 * adapter persistence in the generic dynamic strategy. Loads map the adapter onto a properties
 * model, then fill in display status from a list query and a count of application links. Create
 * and update map the model back onto an adapter inside a session transaction. DoSave then stores
 * the adapter, writes the application link changes and sets the ignored flag, in that order. The
 * bulk assign, unassign, ignore and recover methods act on arrays of evidence ids through stored
 * procedures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Data.API.Source;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.API;
using Welrotec.Web.Logic.Properties;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Keyed by the integer file evidence id. DatabaseLayer and Session come from the base strategy
    /// and are shared by every method here.
    /// </summary>
    public class FileEvidencePersistenceStrategy : DynamicPersistenceStrategy<FileEvidencePropertiesModel>
    {
        public FileEvidencePersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// The type argument is not used; every empty model starts from the adapter fetched for key
        /// 0.
        /// </summary>
        protected override FileEvidencePropertiesModel LoadEmptyCore(int? type)
        {
            var legacyPersistence = new FileEvidenceAdapterPersistence(DatabaseLayer);
            FileEvidencePropertyAdapter fileEvidenceAdapter = legacyPersistence.GetPropertyAdapter(0);

            // This adapter is always empty, so we have to manufacture the missing info.
            // Get our model and convert from old adapter, transfers mapped across
            // fields without magic.
            var model = new FileEvidencePropertiesModel();
            this.MapToModel(fileEvidenceAdapter, model);

            // Status is filled after mapping because it is looked up by the FileEvidenceId that
            // the adapter supplies.
            this.LoadFileEvidenceStatus(model);

            return model;
        }

        /// <summary>
        /// Note the inverted flag: model.Ignored is 0 when the evidence is ignored and 1 when it is
        /// not. UpdateStatus reads it back the same way.
        /// </summary>
        private void LoadFileEvidenceStatus(FileEvidencePropertiesModel model) 
        {
            var query = GetFileEvidenceList(model.FileEvidenceId);
            if (query != null) 
            {
                model.Active = query.Active ? Resources.Evidence_Status_Yes : Resources.Evidence_Status_No;
                model.Matches = query.Matches;
                // Example: a list row with Ignored true gives model.Ignored 0, and saving that
                // model passes true to the ignored column.
                model.Ignored = query.Ignored ? 0 : 1;
                // Assigned is only computed when a list row exists. Otherwise the else branch
                // fixes it to No without counting links.
                model.Assigned = GetAssignedStatus(model);
                model.IsLocal = false;

                // Any CustomSource value not listed here leaves Source unchanged and IsLocal
                // false.
                switch (query.CustomSource)
                {
                    case CustomSource.Extended:
                        model.Source = Resources.Evidence_WelrotecExtended;
                        break;
                    case CustomSource.Welrotec:
                        model.Source = Resources.Evidence_Welrotec;
                        break;
                    case CustomSource.Local:
                        model.IsLocal = true;
                        model.Source = Resources.Evidence_Local;
                        break;
                }
            }
            else 
            {
                // No list row for this id, as for evidence not yet saved. The model is then
                // treated as local, inactive, not ignored and unassigned.
                model.Active = Resources.Evidence_Status_No;
                model.Ignored = 1;
                model.Assigned = Resources.Evidence_Status_No;
                model.IsLocal = true;
                model.Source = Resources.Evidence_Local;
            }
        }

        protected override FileEvidencePropertiesModel LoadCore(int key)
        {
            var legacyPersistence = new FileEvidenceAdapterPersistence(DatabaseLayer);
            FileEvidencePropertyAdapter fileEvidenceAdapter = legacyPersistence.GetPropertyAdapter(key);

            // Get our model and convert from old adapter, transfers mapped across
            // fields without magic.
            var model = new FileEvidencePropertiesModel();
            this.MapToModel(fileEvidenceAdapter, model);
            this.LoadFileEvidenceStatus(model);

            return model;
        }

        /// <summary>
        /// Deletes one record through the database layer. DeleteMultiple uses the session instead.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            DatabaseLayer.FileEvidence.RemoveByID(key);
        }
        
        /// <summary>
        /// Deletes straight through the XPO session by key, with no transaction and no
        /// recalculation of link states.
        /// </summary>
        public void DeleteMultiple(int[] keys)
        {
            Session.DeleteObjectsByKey<FileEvidence>(keys);
        }

        /// <summary>
        /// Creation builds a fresh adapter from key 0, copies the model over it and saves. The id
        /// that Save returns is written back to the model inside DoSave.
        /// </summary>
        protected override void CreateCore(FileEvidencePropertiesModel model)
        {
            using (var trans = Session.DoTransaction())
            {
                // This is supposed to create a new FileEvidenceProperty.

                var legacyPersistence = new FileEvidenceAdapterPersistence(DatabaseLayer);
                FileEvidencePropertyAdapter fileEvidenceAdapter = legacyPersistence.GetPropertyAdapter(0);
                this.MapToAdapter(model, fileEvidenceAdapter); // Copy model to adapter

                this.DoSave(legacyPersistence, model, fileEvidenceAdapter);
                Session.ExplicitCommitTransaction();
            }
        }



        /// <summary>
        /// The original record is loaded by model.FileEvidenceId; the key parameter is not read.
        /// </summary>
        protected override void UpdateCore(int key, FileEvidencePropertiesModel model)
        {
            using (var trans = Session.DoTransaction())
            {
                var legacyPersistence = new FileEvidenceAdapterPersistence(DatabaseLayer);
                FileEvidencePropertyAdapter originalAdapter = legacyPersistence.GetPropertyAdapter(model.FileEvidenceId);

                var original = new FileEvidencePropertiesModel();
                this.MapToModel(originalAdapter, original); // Copy adapter to model
                // The original gets the same status fields as a normal load, so the merge compares
                // like with like.
                this.LoadFileEvidenceStatus(original);

                List<ConcurrencyConflict> conflicts;
                // Concurrency.TryMerge is called with the incoming model in both of its first two
                // positions and the freshly loaded record as the third.
                bool result = Concurrency.TryMerge(model, model, original, out conflicts);

                // Write model into the adapter.
                if (result)
                {
                    this.MapToAdapter(model, originalAdapter); // Copy model to adapter

                    this.DoSave(legacyPersistence, model, originalAdapter);

                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    // The throw happens inside the using block, so the transaction is disposed
                    // without ExplicitCommitTransaction ever being called.
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }


        /// <summary>
        /// The order matters. Save must return the id before the link rows and the ignored flag are
        /// written, because both use model.FileEvidenceId. For a new record that id does not exist
        /// until Save returns it.
        /// </summary>
        protected virtual void DoSave(FileEvidenceAdapterPersistence legacyPersistence, FileEvidencePropertiesModel model, FileEvidencePropertyAdapter adapter)
        {
            model.FileEvidenceId = legacyPersistence.Save(ref adapter);
            UpdateRelatedApplicationLinks(model);
            UpdateStatus(new[] { model.FileEvidenceId }, model.Ignored);
        }

        protected virtual void MapToModel(FileEvidencePropertyAdapter adapter, FileEvidencePropertiesModel model)
        {
            model.FileEvidenceId = adapter.FileEvidenceID;
            model.FileName = adapter.FileName;
            model.Version = adapter.FileVersion;
            model.Company = adapter.Company;
            model.Description = adapter.Description;

            // A null FileSize leaves model.Size at its current value instead of clearing it.
            if (adapter.FileSize.HasValue)
            {
                model.Size = adapter.FileSize.Value;
            }

            model.ProductName = adapter.ProductName;
            model.ProductVersion = adapter.ProductVersion;

            // Language Code handling
            FENLERENCultureInfo cultureInfo = new FENLERENCultureInfo();
            // An empty or null language is shown as the invariant culture's LCID. MapToAdapter
            // turns that value back into null, so the round trip keeps it unset.
            if (String.IsNullOrEmpty(adapter.Language))
            {
                // No specified value is invariant language.
                model.Language = cultureInfo.LCID;
            }
            else
            {
                // A non-empty language string is converted to an LCID and stored as its string
                // form.
                model.Language = FENLERENCultureInfo.ConvertToLCID(adapter.Language).ToString();
            }

            model.FilePath = adapter.FilePath;
        }

        /// <summary>
        /// Returns the first list row for the id, or null when there is none.
        /// LoadFileEvidenceStatus uses that null to pick its defaults.
        /// </summary>
        private FileEvidenceListModel GetFileEvidenceList(int Id)
        {
            var query = this.Session.Query<FileEvidenceListModel>()
                .Where(ie => ie.FileEvidenceId == Id)
                .FirstOrDefault();

            return query;
        }

        /// <summary>
        /// Evidence counts as assigned when at least one software title link row refers to it.
        /// Example: 2 links gives 2 &gt; 0, so the result is Yes.
        /// </summary>
        private String GetAssignedStatus(FileEvidencePropertiesModel model)
        {
            int assigned = this.Session.Query<SoftwareTitleFileEvidence>()
                .Where(stfe => stfe.FileEvidenceID == model.FileEvidenceId)
                .Count();

            if (assigned > 0)
            {
                return Resources.Evidence_Status_Yes;
            }
            
            return Resources.Evidence_Status_No;
        }


        /// <summary>
        /// Only the file name is guarded by IsLocal; every other field is copied whatever the
        /// source.
        /// </summary>
        protected virtual void MapToAdapter(FileEvidencePropertiesModel model, FileEvidencePropertyAdapter adapter)
        {
            // We can only update non-extended & non-Welrotec evidence.
            if (model.IsLocal)
            {
                adapter.FileName = model.FileName;
            }

            // Null version, company and description are stored as empty strings. ProductName and
            // ProductVersion are copied as they are.
            adapter.FileVersion = model.Version == null ? string.Empty : model.Version;
            adapter.Company = model.Company == null ? string.Empty : model.Company;
            adapter.Description = model.Description == null ? string.Empty : model.Description;

            // A null Size leaves the adapter's FileSize untouched.
            if (model.Size != null)
            {
                adapter.FileSize = model.Size.Value;
            }

            adapter.ProductName = model.ProductName;
            adapter.ProductVersion = model.ProductVersion;
            
            // Language converstion
            FENLERENCultureInfo cultureInfo = new FENLERENCultureInfo();
            // A model language equal to the invariant LCID is saved as null, mirroring the
            // empty-language case in MapToModel.
            if (model.Language == cultureInfo.LCID)
            {
                // Save as null indicates no specific language => invariant language
                adapter.Language = null;
            }
            else
            {
                adapter.Language = model.Language;
            }

            adapter.FilePath = model.FilePath;
        }

        /// <summary>
        /// Does nothing unless the Applications collection reports changes. When it does, the
        /// added, removed and updated entries all go into one collection for a single SaveAll call.
        /// </summary>
        private void UpdateRelatedApplicationLinks(FileEvidencePropertiesModel model)
        {
            if (model.Applications.HasChanges())
            {
                var softwareTitleIDs = new List<int>();
                var changed = new SoftwareTitleFileEvidenceCollection();

                foreach (var change in model.Applications.Added)
                {
                    softwareTitleIDs.Add(change.SoftwareTitleID);
                    // Each link row is rebuilt from the title id, the evidence id and the
                    // existence rule, so model.FileEvidenceId must already hold the saved id.
                    var link = new SoftwareTitleFileEvidence(change.SoftwareTitleID, model.FileEvidenceId, change.ExistenceRule, true, true);
                    changed.Add(link);
                }

                foreach (var change in model.Applications.Removed)
                {
                    softwareTitleIDs.Add(change.SoftwareTitleID);
                    var link = new SoftwareTitleFileEvidence(change.SoftwareTitleID, model.FileEvidenceId, change.ExistenceRule, true, true);
                    // Removed links are marked with Delete and then saved along with the others,
                    // not removed one by one.
                    link.Delete();
                    changed.Add(link);
                }

                foreach (var change in model.Applications.Updated)
                {
                    softwareTitleIDs.Add(change.SoftwareTitleID);
                    var link = new SoftwareTitleFileEvidence(change.SoftwareTitleID, model.FileEvidenceId, change.ExistenceRule, true, true);
                    // Updated links are flagged as Modified explicitly, so SaveAll treats them as
                    // updates.
                    link.ModifyState = DatabaseObject.ModifyStates.Modified;
                    changed.Add(link);
                }

                DatabaseLayer.SoftwareTitleFileEvidence.SaveAll(changed);
                // The operator manage states are recalculated only after SaveAll: first for this
                // evidence, then for every title touched. The title id list may contain repeats.
                DatabaseLayer.Procedures.FileEvidenceRecalculateOperatorManageState(new[] { model.FileEvidenceId });
                DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(softwareTitleIDs.ToArray());
            }
        }

        /// <summary>
        /// Links every given evidence to every given title that is not already linked, inside one
        /// transaction. Example: 2 evidence ids and 3 title ids check 6 pairs.
        /// </summary>
        public void AssignEvidence(int[] evidenceIds, int[] softwareTitleIds)
        {
            using (var trans = Session.DoTransaction())
            {
                // Gets all the mappings for our file evidences
                var query = this.DatabaseLayer.Procedures.SoftwareTitleFileEvidenceGetAllByManyFileEvidenceIDs(evidenceIds);

                // Update our assignment
                foreach (var fid in evidenceIds)
                {
                    foreach (var sid in softwareTitleIds)
                    {
                        // Lookup is called with the title id first and the evidence id second. A
                        // null result means the pair has no link yet and is added.
                        if (query.Lookup(sid, fid) == null)
                        {
                            Session.ExecuteProcedure("dbo.SoftwareTitleFileEvidenceAdd", sid, fid);
                        }
                    }
                }

                // Both sides are recalculated after all the adds, before the commit.
                this.DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(softwareTitleIds);
                this.DatabaseLayer.Procedures.FileEvidenceRecalculateOperatorManageState(evidenceIds);

                Session.ExplicitCommitTransaction();
            }
        }

        /// <summary>
        /// The affected title ids are collected before the links are removed, because the lookup
        /// can no longer find them afterwards.
        /// </summary>
        public void UnassignEvidence(int[] evidenceIds)
        {
            using (var trans = Session.DoTransaction())
            {
                // Assembly list of softwaretitles to recalculate.
                var softwareTitleIDs = new List<int>();
                var query = this.DatabaseLayer.Procedures.SoftwareTitleFileEvidenceGetAllByManyFileEvidenceIDs(evidenceIds);
                foreach (var titleEvidence in query)
                {
                    // Duplicates are skipped, so each title is recalculated once.
                    if (!softwareTitleIDs.Contains(titleEvidence.SoftwareTitleID))
                    {
                        softwareTitleIDs.Add(titleEvidence.SoftwareTitleID);
                    }
                }

                // Remove all the software titles.
                this.DatabaseLayer.Procedures.SoftwareTitleFileEvidenceRemoveAllLocalByManyFileEvidenceIDs(evidenceIds);
                this.DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(softwareTitleIDs.ToArray());
                this.DatabaseLayer.Procedures.FileEvidenceRecalculateOperatorManageState(evidenceIds);

                Session.ExplicitCommitTransaction();
            }
        }

        /// <summary>
        /// Sets the ignored column on every given id right away, with no transaction.
        /// </summary>
        public void IgnoreEvidence(int[] evidenceIds)
        {
            this.DatabaseLayer.Procedures.FileEvidenceSetIgnoredColumnOnMany(evidenceIds, true);
        }

        /// <summary>
        /// The reverse of IgnoreEvidence: clears the ignored column for every given id.
        /// </summary>
        public void RecoverEvidence(int[] evidenceIds)
        {
            this.DatabaseLayer.Procedures.FileEvidenceSetIgnoredColumnOnMany(evidenceIds, false);
        }

        /// <summary>
        /// Maps the model's inverted flag back to the column: 0 sets ignored to true, and any other
        /// value sets it to false.
        /// </summary>
        private void UpdateStatus(int[] evidenceIds, int ignored)
        {
            this.DatabaseLayer.Procedures.FileEvidenceSetIgnoredColumnOnMany(evidenceIds, ignored == 0 ? true : false);
        }
    }
}
