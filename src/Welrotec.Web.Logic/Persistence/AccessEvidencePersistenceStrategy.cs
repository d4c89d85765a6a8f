/*
 * Maps access evidence between the web properties model and the AccessEvidencePersistence adapter,
 * and keeps the evidence's links to software titles, its ignored flag and its alerts in step.
 * Loads build the model from the adapter, then add status read from the evidence list view and the
 * link table; LoadCore also reads alerts. Create and update run inside a session transaction: map
 * the model to the adapter, save through AccessEvidencePersistence, then rewrite title links, set
 * the ignored flag and process alerts in DoSave, committing only after all of these. The bulk
 * assign, unassign, ignore and recover operations call stored procedures directly and end by
 * reprocessing alerts for the affected evidence and titles.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.API;
using Welrotec.Web.Logic.Properties;

namespace Welrotec.Web.Logic.Persistence
{
	public class AccessEvidencePersistenceStrategy :
		DynamicPersistenceStrategy<AccessEvidencePropertiesModel>
	{
		public AccessEvidencePersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
			: base(databaseLayer)
		{
		}

		#region DynamicPersistenceStrategy

		protected override AccessEvidencePropertiesModel LoadEmptyCore(int? type)
		{
			var legacyPersistence = new AccessEvidencePersistence(DatabaseLayer);
			// new int[1] holds a single 0, so GetPropertyAdapter returns a fresh adapter that has
			// not been loaded from the database.
			var adapter = legacyPersistence.GetPropertyAdapter(new int[1]);
			AccessEvidencePropertiesModel model = new AccessEvidencePropertiesModel();
			MapToModel(adapter, model);
			// With an ID of 0 no list row is found, so the status step falls into its not-found
			// branch and marks the new evidence as local and not ignored.
			LoadAccessEvidenceStatus(model);
			return model;
		}

		protected override AccessEvidencePropertiesModel LoadCore(int key)
		{
			var legacyPersistence = new AccessEvidencePersistence(DatabaseLayer);
			var adapter = legacyPersistence.GetPropertyAdapter(key);
			AccessEvidencePropertiesModel model = new AccessEvidencePropertiesModel();
			MapToModel(adapter, model);
			LoadAccessEvidenceStatus(model);
			LoadNotifications(model);
			return model;
		}

		protected override void CreateCore(AccessEvidencePropertiesModel model)
		{
			using (Session.DoTransaction(IsolationLevel.Unspecified))
			{
				var legacyPersistence = new AccessEvidencePersistence(DatabaseLayer);
				var adapter = legacyPersistence.GetPropertyAdapter(new int[1]);
				MapToAdapter(model, adapter);
				// Passing a single 0 key makes Save create a new evidence, and DoSave then writes
				// the new ID back into the model.
				DoSave(legacyPersistence, model, adapter, new int[1]);
				Session.ExplicitCommitTransaction();
			}
		}
		
		protected override void UpdateCore(int key, AccessEvidencePropertiesModel model)
		{
			using (Session.DoTransaction(IsolationLevel.Unspecified))
			{
				var legacyPersistence = new AccessEvidencePersistence(DatabaseLayer);
				// The adapter is loaded from the stored row so that a field MapToAdapter leaves
				// alone, such as the name of non-local evidence, keeps its stored value when
				// saved.
				var adapter = legacyPersistence.GetPropertyAdapter(model.AccessEvidenceId);
				AccessEvidencePropertiesModel original = new AccessEvidencePropertiesModel();
				MapToModel(adapter, original);
				LoadAccessEvidenceStatus(original);

				// Check for concurrency conflicts.
				List<ConcurrencyConflict> conflicts;
				// When the merge reports conflicts, nothing is saved and the transaction is not
				// committed.
				if (Concurrency.TryMerge(model, model, original, out conflicts))
				{
					// Save any changes.
					MapToAdapter(model, adapter);
					DoSave(legacyPersistence, model, adapter, key);
					Session.ExplicitCommitTransaction();
				}
				else
				{
					throw new System.NotSupportedException("Handling of concurrency conflicts is not supported.");
				}
			}
		}

		protected virtual void MapToAdapter(AccessEvidencePropertiesModel model, AccessEvidencePropertyAdapter adapter)
		{
			adapter.AccessEvidenceID = model.AccessEvidenceId;
			// Only local evidence takes a name from the model; otherwise the adapter keeps the
			// name it was loaded with, and Save writes that name back unchanged.
			if (model.IsLocal)
			{
				adapter.DisplayName = model.Name;
			}				
			// Null text fields are stored as empty strings rather than nulls.
			adapter.Version = model.Version == null ? "" : model.Version;
			adapter.Edition = model.Edition == null ? "" : model.Edition;
			adapter.Publisher = model.Publisher == null ? "" : model.Publisher;
		}

		protected virtual void MapToModel(AccessEvidencePropertyAdapter adapter, AccessEvidencePropertiesModel model)
		{
			model.AccessEvidenceId = adapter.AccessEvidenceID;
			model.Name = adapter.DisplayName;
			model.Version = adapter.Version;
			model.Edition = adapter.Edition;
			model.Publisher = adapter.Publisher;
		}

		protected virtual void DoSave(AccessEvidencePersistence legacyPersistence, 
			AccessEvidencePropertiesModel model, 
			AccessEvidencePropertyAdapter adapter, params int[] keys)
		{
			// Save returns the first saved ID, which for a create is the newly assigned one, so
			// the steps below all act on the real row.
			model.AccessEvidenceId = legacyPersistence.Save(ref adapter, keys);					
			UpdateRelatedApplicationLinks(model);
			UpdateStatus(new[] { model.AccessEvidenceId }, model.Ignored);

			// Titles that were just linked and just unlinked are both passed on, because unlinked
			// titles no longer appear in the link table that SaveNotifications reads.
			List<int> softwareTitleIds = new List<int>();
			softwareTitleIds.AddRange(model.Applications.Added);
			softwareTitleIds.AddRange(model.Applications.Removed);

			SaveNotifications(new[] { model.AccessEvidenceId }, softwareTitleIds.ToArray());

			base.UpdateNotifications(model);
		}

		// We could pass the new and removed ids into the persistence class and have
		// the software titles linked appropriately. However, 
		// given that there will only be one or two software titles linked/unlinked each time, 
		// we decided to just modify the software title table here to save having to 
		// create a custom update procedure/persistence method, etc.
		private void UpdateRelatedApplicationLinks(AccessEvidencePropertiesModel model)
		{
			if (model.Applications.HasChanges())
			{
				List<int> modifiedSoftwareTitleIds = new List<int>();
				// Loads the evidence's current link rows, so that added links join the same
				// collection and removed links can be found in it and deleted.
				SoftwareTitleAccessEvidenceCollection doCollection = DatabaseLayer.Procedures.SoftwareTitleInfoGetManyByAccessEvidence(DatabaseLayer.SoftwareTitleAccessEvidence, new int[1] { model.AccessEvidenceId });
				foreach (int num in model.Applications.Added)
				{
					modifiedSoftwareTitleIds.Add(num);
					doCollection.Add(new SoftwareTitleAccessEvidence(num, model.AccessEvidenceId));
				}
				foreach (int num in model.Applications.Removed)
				{
					modifiedSoftwareTitleIds.Add(num);
					SoftwareTitleAccessEvidence accessEvidenceSoftware = doCollection.Lookup(num, model.AccessEvidenceId);
					// A removed title that has no link row is skipped, but it is still counted
					// below for recalculation.
					if (accessEvidenceSoftware != null)
						accessEvidenceSoftware.Delete();
				}
				DatabaseLayer.SoftwareTitleAccessEvidence.SaveAll(doCollection);
				// The manage state is recalculated for the evidence and for every title that was
				// added or removed, after the links are saved.
				DatabaseLayer.Procedures.AccessEvidenceRecalculateOperatorManageState(new int[1] { model.AccessEvidenceId });
				DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(modifiedSoftwareTitleIds.ToArray());
			}
		}

		private void LoadAccessEvidenceStatus(AccessEvidencePropertiesModel model)
		{
			var accessEvidence = GetAccessEvidenceList(model.AccessEvidenceId);
			var assigned = GetAssignedStatus(model.AccessEvidenceId);

			// No row in the evidence list view is treated as local evidence that is not ignored,
			// and Matches is left unset.
			if (accessEvidence == null)
			{
				model.Active = Resources.Evidence_Status_No;
				model.Assigned = Resources.Evidence_Status_No;
				model.Ignored = 1;
				model.IsLocal = true;
				model.Source = Resources.Evidence_Local;
			}
			else
			{
				model.Active = accessEvidence.Active ? Resources.Evidence_Status_Yes : Resources.Evidence_Status_No;
				// Ignored is stored as 0 when the evidence is ignored and 1 when it is not;
				// UpdateStatus turns 0 back into true.
				model.Ignored = accessEvidence.Ignored ? 0 : 1;
				model.Assigned = assigned ? Resources.Evidence_Status_Yes : Resources.Evidence_Status_No;
				model.Matches = accessEvidence.Matches;
				model.IsLocal = false;
				// A CustomSource value other than these three leaves Source unset and IsLocal
				// false.
				if (accessEvidence.CustomSource == CustomSource.csdsCustomExtended)
				{
					model.Source = Resources.Evidence_WelrotecExtended;
				}
				else if (accessEvidence.CustomSource == CustomSource.csdsCustomStandard)
				{
					model.Source = Resources.Evidence_Welrotec;
				}
				else if (accessEvidence.CustomSource == CustomSource.csdsNonCustom)
				{
					model.IsLocal = true;
					model.Source = Resources.Evidence_Local;
				}
			}
		}

		private AccessEvidenceListModel GetAccessEvidenceList(int Id)
		{
			var result = Session.Query<AccessEvidenceListModel>().Where(ie => ie.AccessEvidenceId == Id).FirstOrDefault();
			return result;
		}

		private bool GetAssignedStatus(int Id)
		{
			if (Session.Query<SoftwareTitleAccessEvidence>().Count(stfe => stfe.AccessEvidenceID == Id) != 0)
			{
				return true;
			}
			return false;
		}

		private void UpdateStatus(int[] evidenceIds, int ignored)
		{
			// For example, a model with Ignored = 0 sets the column to true, and any other value
			// sets it to false.
			DatabaseLayer.Procedures.AccessEvidenceSetIgnoredColumnOnMany(evidenceIds, ignored == 0 ? true : false);
		}

		#endregion

		#region IAccessEvidencePersistence Implementation

		protected override void DeleteCore(int key)
		{			
			DatabaseLayer.AccessEvidence.RemoveByID(key);
		}

		public void AssignEvidence(int[] evidenceIds, int[] softwareTitleIds)
		{		
			using (Session.DoTransaction(IsolationLevel.Unspecified))
			{
				var softwareTitleAccessEvidenceCollection = DatabaseLayer.Procedures.SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs(evidenceIds);
				foreach (int evidenceId in evidenceIds)
				{
					foreach (int softwareTitleId in softwareTitleIds)
					{
						// A link is added only for pairs that do not already have one; for
						// example, evidence {1} and titles {4,7}, where 1–4 already exists, adds
						// only 1–7.
						if (softwareTitleAccessEvidenceCollection.Lookup(softwareTitleId, evidenceId) == null)
						{
							Session.ExecuteProcedure("dbo.SoftwareTitleAccessEvidenceAdd", softwareTitleId, evidenceId);
						}
					}
				}
				DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(softwareTitleIds);
				DatabaseLayer.Procedures.AccessEvidenceRecalculateOperatorManageState(evidenceIds);
				Session.ExplicitCommitTransaction();
			}
			// Alerts are processed after the commit and outside the transaction, so they see the
			// new links.
			SaveNotifications(evidenceIds, softwareTitleIds);
		}

		public void UnassignEvidence(int[] evidenceIds)
		{				
			List<int> modifiedSoftwareTitleIds = new List<int>();
			using (Session.DoTransaction(IsolationLevel.Unspecified))
			{
				var collection = DatabaseLayer.Procedures.SoftwareTitleAccessEvidenceGetAllByManyAccessEvidenceIDs(evidenceIds);
				// The linked title IDs are collected, without duplicates, before the links are
				// removed, because afterwards the link table can no longer show which titles were
				// affected.
				foreach (SoftwareTitleAccessEvidence item in collection)
				{
					if (!modifiedSoftwareTitleIds.Contains(item.SoftwareTitleID))
						modifiedSoftwareTitleIds.Add(item.SoftwareTitleID);
				}
				DatabaseLayer.Procedures.SoftwareTitleAccessEvidenceRemoveAllLocalByManyAccessEvidenceIDs(evidenceIds);
				DatabaseLayer.Procedures.SoftwareTitleRecalculateOperatorManageState(modifiedSoftwareTitleIds.ToArray());
				DatabaseLayer.Procedures.AccessEvidenceRecalculateOperatorManageState(evidenceIds);
				Session.ExplicitCommitTransaction();
			}
			SaveNotifications(evidenceIds, modifiedSoftwareTitleIds.ToArray());
		}

		public void IgnoreEvidence(int[] evidenceIds)
		{			
			DatabaseLayer.Procedures.AccessEvidenceSetIgnoredColumnOnMany(evidenceIds, true);
			// No extra titles are passed, so alerts run only for titles still linked to the
			// evidence.
			SaveNotifications(evidenceIds, new int[] { });
		}

		public void RecoverEvidence(int[] evidenceIds)
		{
			DatabaseLayer.Procedures.AccessEvidenceSetIgnoredColumnOnMany(evidenceIds, false);
			SaveNotifications(evidenceIds, new int[] { });
		}

		public void DeleteMultiple(int[] keys) 
		{ 
			// This deletes through the session by key, whereas DeleteCore removes a single row
			// through DatabaseLayer.AccessEvidence.RemoveByID.
			Session.DeleteObjectsByKey<AccessEvidence>(keys);
		}

		/// <summary>
		/// Load the notifications for an access evidence from the database
		/// </summary>
		/// <param name="model">Access evidence model to load notifications into</param>
		private void LoadNotifications(AccessEvidencePropertiesModel model)
		{
			IEnumerable<AlertInfo> alerts = Session.GetObjectsFromSproc<AlertInfo>("dbo.GetAlertsBySoftwareTitleAccessEvidenceIds", model.AccessEvidenceId);
			model.Notifications = NotificationModel.FillNotifications(alerts);
		}

		/// <summary>
		/// Save the notifications for the access evidence entry in the database
		/// </summary>
		/// <param name="AccessEvidenceIds">Id of the access evidence to save notifications for</param>
		/// <param name="softwareTitleIds">Array of software title ids to associate with the access evidence to 
		/// generate notifications for</param>
		private void SaveNotifications(int[] AccessEvidenceIds, params int[] softwareTitleIds)
		{
			List<int> alertsToBeProcessed = new List<int>();

			// The evidence-level alert procedure runs first and receives the IDs formatted by
			// MultiEditHelper.
			Session.ExecuteProcedure("dbo.ProcessAlertsForSoftwareTitleAccessEvidence", MultiEditHelper.FormatListOfIDs(AccessEvidenceIds));
			var results = Session.Query<SoftwareTitleAccessEvidence>().Where(ie => AccessEvidenceIds.Contains(ie.AccessEvidenceID)).Select(ie => ie.SoftwareTitleID).Distinct().ToList();
			alertsToBeProcessed.AddRangeIfNotNull(results);
			// Titles passed in are appended only if they are not already linked; for example,
			// linked {3,5} with passed {5,8} gives {3,5,8}.
			alertsToBeProcessed.AddRangeIfNotNull(softwareTitleIds.Where(st => !results.Contains(st)));
			// The title-level procedure runs only when at least one title was found or passed in.
			if (alertsToBeProcessed.Count() > 0)
			{
				Session.ExecuteProcedure("dbo.ProcessAlertsForSoftwareTitles", MultiEditHelper.FormatListOfIDs(alertsToBeProcessed.ToArray()));
			}
		}

		#endregion
	}
}
