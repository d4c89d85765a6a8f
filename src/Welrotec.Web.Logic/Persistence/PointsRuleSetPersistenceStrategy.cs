/*
 * Loads and saves points rule sets together with their child points rules and each rule's cloud
 * service provider links. The set itself is read and written through Session, while the rules and
 * links are written through DatabaseLayer. Create and update run in one session transaction that
 * also covers PersistPointsRules. PersistPointsRules turns the model's changed rules into
 * persistent rows, then writes inserts, deletes and updates in separate steps. Cloud provider
 * links are rebuilt after all rule rows are written. DeleteMany removes provider links first, then
 * rules, then the sets.
 */
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using DevExpress.Xpo;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;


namespace Welrotec.Web.Logic.Persistence
{
    public class PointsRuleSetPersistenceStrategy : PersistenceStrategyBase<PointsRuleSetEditModel>
    {
        private static readonly ILogger log = LogManager.GetLogger<PointsRuleSetPersistenceStrategy>();

        private ISystemSettingsService m_systemSettings;

        /// <summary>
        /// The base class is given a merge concurrency strategy, which UpdateCore reaches through
        /// Concurrency.TryMerge. A null systemSettings fails in Ensure.ArgumentNotNull before the
        /// field is set.
        /// </summary>
        public PointsRuleSetPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings) : base(databaseLayer, new MergeConcurrencyStrategy<PointsRuleSetEditModel>())
        {
            Ensure.ArgumentNotNull(nameof(systemSettings), systemSettings);
            m_systemSettings = systemSettings;
        }

        /// <summary>
        /// The type argument is ignored, so every call returns a new, unsaved model with default
        /// values.
        /// </summary>
        protected override PointsRuleSetEditModel LoadEmptyCore(int? type = null)
        {
            var model = new PointsRuleSetEditModel();
            return model;
        }

        protected override PointsRuleSetEditModel LoadCore(int key)
        {
            // SingleOrDefault yields null when no set has this ID, which UpdateCore checks for,
            // and throws if more than one set matches.
            var model = Session.Query<PointsRuleSetEditModel>().SingleOrDefault(set => set.PointsRuleSetID == key);
            if (model == null)
            {
                return null;
            }

            return model;
        }

        protected override void CreateCore(PointsRuleSetEditModel model)
        {
            // The set row and its rules are written inside one transaction, and the commit is
            // reached only after PersistPointsRules returns without throwing.
            using (var tran = Session.DoTransaction())
            {
                Session.Save(model);
                PersistPointsRules(model);

                Session.ExplicitCommitTransaction();
            }
        }

        protected override void UpdateCore(int key, PointsRuleSetEditModel updatedModel)
        {
            using (var tran = Session.DoTransaction())
            {
                // A missing set throws here, before anything has been written in the transaction.
                var originalModel = Load(key);

                if (originalModel == null)
                {
                    throw new InvalidOperationException("No points rule set exists for key " + key);
                }

                // The loaded original is removed from the session before updatedModel, which
                // carries the same key, is handed to Session.Update.
                Session.UnregisterObject(originalModel);

                List<ConcurrencyConflict> conflicts;
                // updatedModel is passed as both the merge target and the incoming values and is
                // compared with the stored original. Any conflict takes the else branch, so the
                // throw skips the commit.
                if (Concurrency.TryMerge(updatedModel, updatedModel, originalModel, out conflicts))
                {
                    // The PointsRuleSetTypeID may not be set on the ComplianceProject
                    // form - leave it unchanged.
                    updatedModel.PointsRuleSetTypeID = originalModel.PointsRuleSetTypeID;

                    Session.Update(updatedModel);
                    PersistPointsRules(updatedModel);
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }

                Session.ExplicitCommitTransaction(); // Need to commit any changes to the objects
            }

        }


        /// <summary>
        /// Writes only rule changes, and only those of custom rules, for the given set. Inserts get
        /// their IDs back, so the provider step that follows can link them.
        /// </summary>
        private void PersistPointsRules(PointsRuleSetEditModel updatedModel)
        {
            // An update that changes only the set's own fields returns here and writes no rule
            // rows.
            if (!updatedModel.PointsRules.HasChanges())
            {
                return;
            }

            var persistentCollection = new SoftwareLicensePointsRuleCollection();
            // Each changed rule is converted by MapToSoftwareLicensePointsRule, together with its
            // modify state, and matched by PointsRuleID.
            MapChangesToPersistentCollection(updatedModel.PointsRules, m => m.PointsRuleID, MapToSoftwareLicensePointsRule, persistentCollection);

            // Non-custom rules in the change list are dropped here and are never written.
            var customRules = persistentCollection.Where(r => r.IsCustom).ToList();
            persistentCollection.Clear();
            persistentCollection.AddRange(customRules);
            
            var updatedCollection = new SoftwareLicensePointsRuleCollection();
           
            
            foreach (var item in persistentCollection)
            {
                item.SoftwareLicensePointsRuleSetID = updatedModel.PointsRuleSetID;
                if (item.ModifyState == DatabaseObject.ModifyStates.Inserted)
                {
                    // Inserted rules are saved one at a time so the returned ID can be stored on
                    // the item. UpdateRelatedCloudProviders later uses that ID to link the new
                    // rule's providers.
                    item.SoftwareLicensePointsRuleID = DatabaseLayer.SoftwareLicensePointsRule.Save(item);
                    continue;
                }

                // Deleted rules, and rules without a provider list, lose all provider links. Only
                // deleted rules also lose their rule row, and the links are removed before that
                // row.
                if (item.ModifyState == DatabaseObject.ModifyStates.Deleted || item.CloudServiceProviders == null)
                {
                    DatabaseLayer.SoftwareLicensePointsRuleCloudServiceProvider.RemoveAllBySoftwareLicensePointsRuleID(item.SoftwareLicensePointsRuleID);

                    if (item.ModifyState == DatabaseObject.ModifyStates.Deleted)
                    {
                        DatabaseLayer.SoftwareLicensePointsRule.RemoveByID(item.SoftwareLicensePointsRuleID);
                    }
                    continue;
                }

                updatedCollection.Add(item);                
            }

            // Only updated rules that have a provider list reach this batch save. Inserts and
            // deletes were already handled in the loop.
            DatabaseLayer.SoftwareLicensePointsRule.SaveAll(updatedCollection);

            // Runs over the whole filtered collection, so new rules also get their provider links,
            // using the IDs stored at insert.
            UpdateRelatedCloudProviders(persistentCollection);

        }

        private void UpdateRelatedCloudProviders(SoftwareLicensePointsRuleCollection pointsRuleChanges)
        {
            // Deleted rules are skipped because their links were removed in PersistPointsRules.
            // For every other rule, the stored links are replaced with the rule's selected
            // provider IDs. For example, IDs 3 and 7 produce two link rows for that rule.
            foreach(var pointsRule in pointsRuleChanges.Where(r => r.ModifyState != DatabaseObject.ModifyStates.Deleted))
            {
                var cloudProviders = new SoftwareLicensePointsRuleCloudServiceProviderCollection();
                cloudProviders.AddRange(pointsRule.CloudServiceProviders.Select(x => new SoftwareLicensePointsRuleCloudServiceProvider(pointsRule.SoftwareLicensePointsRuleID, x)));
                DatabaseLayer.SoftwareLicensePointsRuleCloudServiceProvider.ReplaceSubsetBySoftwareLicensePointsRuleID(pointsRule.SoftwareLicensePointsRuleID, cloudProviders);
            }
        }
        

        /// <summary>
        /// Copies an edit model into a persistent rule and stamps it with the given modify state.
        /// </summary>
        private SoftwareLicensePointsRule MapToSoftwareLicensePointsRule(PointsRuleEditModel model, DatabaseObject.ModifyStates state)
        {
            var result = new SoftwareLicensePointsRule();

            result.SoftwareLicensePointsRuleID = model.PointsRuleID;
            result.SoftwareLicensePointsRuleSetID = model.PointsRuleSetID;
            result.Description = model.PointsRuleName;
            result.IsCustom = model.IsCustom;
            result.Points = model.Points;

            // Blank or whitespace-only values are stored as "*" through DefaultTo. For example, "
            // " becomes "*", while "Xeon" is kept unchanged.
            result.ProcessorType = DefaultTo(model.ProcessorType, "*");
            result.ComputerModelNo = DefaultTo(model.ComputerModelNumber, "*");

            result.MinSockets = model.MinSockets;
            result.MaxSockets = model.MaxSockets;

            result.MinCoresPerSocket = model.MinCoresPerSocket;
            result.MaxCoresPerSocket = model.MaxCoresPerSocket;

            result.MinCores = model.MinCores;
            result.MaxCores = model.MaxCores;

            result.MinProcessors = model.MinProcessors;
            result.MaxProcessors = model.MaxProcessors;

            result.MinClockSpeed = model.MinClockSpeed;
            result.MaxClockSpeed = model.MaxClockSpeed;

            result.MinPurchaseDateNullable = model.EarliestPurchaseDate;
            result.MaxPurchaseDateNullable = model.LatestPurchaseDate;

            result.MinResource = model.MinResource;
            result.MaxResource = model.MaxResource;

            result.MinUsers = model.MinUsers;
            result.MaxUsers = model.MaxUsers;

            result.CoverOnPremise = model.HostedLocationOptions.OnPremises;
            result.CoverAllCloudProviders = model.HostedLocationOptions.AnyCloudServiceProviders;
            // Only providers marked Selected contribute IDs, and the result is always a list,
            // possibly empty.
            result.CloudServiceProviders = model.HostedLocationOptions.CloudHostingProviders
                .Where(x => x.Selected)
                .Select(x => x.CloudServiceProviderID)
                .ToList();

            result.ModifyState = state;

            return result;
        }

        private string DefaultTo(string val, string def)
        {
            if (string.IsNullOrWhiteSpace(val))
                return def;
            return val;
        }

        public void DeleteMany(IEnumerable<int> pointsRuleSetIDs)
        {
            Ensure.ArgumentNotNull(nameof(pointsRuleSetIDs), pointsRuleSetIDs);

            using (var tran = Session.DoTransaction())
            {
                // Duplicates are removed for the shared check and for the final procedure call.
                // The child loop below still walks the caller's sequence as given.
                var ids = pointsRuleSetIDs.Distinct().ToArray();

                // First, verify that the points rule sets are not shared by ActiveProducs.
                var anyShared = Session.Query<PointsRuleSetListModel>().Any(s => s.IsShared && ids.Contains(s.PointsRuleSetID));
                // A single shared set aborts the whole call before anything is deleted.
                if (anyShared)
                {
                    throw new InvalidOperationException("Cannot delete points rule sets that are managed by the ARL.");
                }

                // Points rules cascade delete is disabled; We need to remove child rules first.
                foreach (var psID in pointsRuleSetIDs)
                {
                    // For each set, every rule's provider links are removed first, and then all of
                    // the set's rules.
                    foreach (var pointsRule in DatabaseLayer.SoftwareLicensePointsRule.GetAllBySetID(psID))
                    {
                        DatabaseLayer.SoftwareLicensePointsRuleCloudServiceProvider.RemoveAllBySoftwareLicensePointsRuleID(pointsRule.SoftwareLicensePointsRuleID);
                    }
                    DatabaseLayer.SoftwareLicensePointsRule.RemoveAllBySetID(psID);
                }

                // The set rows are removed in a single procedure call, only after all their rules
                // are gone.
                DatabaseLayer.Procedures.SoftwareLicensePointsRuleSetDeleteByManySoftwareLicensePointsRuleSetIDs(ids);

                Session.ExplicitCommitTransaction();
            }
        }

        protected override void DeleteCore(int key)
        {
            // Single deletes are not available here, and DeleteMany is this class's deletion path.
            throw new NotImplementedException("Explicitly not implemented; not in use");
        }
    }
}
