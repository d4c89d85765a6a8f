/*
 * Writes the edited relations of a software license back to the database: enterprise group
 * allocations with their history rows, related applications, contracts, purchase order links and
 * per-product use rights. Each step first checks whether its part of the edit model has changes
 * and does nothing otherwise. Group allocations and purchase links are saved through their own
 * persistence classes, contracts through a stored procedure on the session, and product use rights
 * through the licensing tables. The application relation is only attached to the passed
 * LicensePropertyAdapter as a modified child adapter. UpdateApplicationsPost re-applies up- and
 * downgrade rights for the license inside a transaction when application or use-right changes
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// Dynamic persistence strategy for License details
	/// </summary>
	public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
	{
		/// <summary>
		/// Updates the software license group assignments
		/// </summary>
		/// <param name="model"></param>
		protected void UpdateEnterpriseGroupAssignments(LicenseEditModel model)
		{
			// Nothing is loaded or saved unless groups were added, removed or updated in the edit.
			if (model.RelatedGroups.HasChanges())
			{
				LicenseRelatedGroupAllocationsPersistence relatedGroupAllocationsPersistence = new LicenseRelatedGroupAllocationsPersistence(this.DatabaseLayer);
				// Loads the current allocations for this one license, scoped by its license type
				// and by the enterprise group of its consumption setting. New allocation rows and
				// history rows are appended to this adapter and saved together at the end.
				LicenseRelatedGroupAllocationsPropertyAdapter adapter = relatedGroupAllocationsPersistence.GetGroupAllocations(new int[] { model.SoftwareLicenseID }, model.SoftwareLicenseTypeID, (int)model.EnterpriseConsumption.EnterpriseGroup);
				// The history collection starts empty here, so the history that is saved holds
				// only the entries built in the loops below.
				adapter.GroupAllocations.GroupHistoryCollection = new SoftwareLicenseGroupAssignmentHistoryCollection();
				// Without access nothing is written, and the change sets are dropped without any
				// signal to the caller.
				if (adapter.GroupAllocations.AccessAllowed)
				{
					foreach (LicenseEnterpriseAssignmentEditModel model2 in model.RelatedGroups.Added)
					{
						SoftwareLicenseGroupAllocationExInfo groupAllocation = new SoftwareLicenseGroupAllocationExInfo(model2.TreeKey);
						groupAllocation.SoftwareLicenseID = model.SoftwareLicenseID;
						// A transfer with no source group subtracts the entitlement from the
						// current count, while every other case adds it. For example, current 10
						// and entitlement 3 give 7 for such a transfer and 13 otherwise.
						// UpdateAssignmentHistory applies the same rule to the history Total.
						if (model2.AssignmentMethod == (int)SoftwareLicenseGroupAssignmentHistoryTypes.Transferred && model2.TransferredFromGroup == null)
						{
							groupAllocation.Allocated = model2.CurrentEntitlementCount - model2.EntitlementCount;
						}
						else
						{
							groupAllocation.Allocated = model2.CurrentEntitlementCount + model2.EntitlementCount;
						}
						adapter.GroupAllocations.GroupAllocationCollection.Add(groupAllocation);
						UpdateAssignmentHistory(model2, adapter.GroupAllocations.GroupHistoryCollection, DatabaseObject.ModifyStates.New);
					}

					// Removed groups stay in the collection, written with an allocation of 0 and a
					// history row in the Deleted state.
					foreach (LicenseEnterpriseAssignmentEditModel model2 in model.RelatedGroups.Removed)
					{
						SoftwareLicenseGroupAllocationExInfo groupAllocation = new SoftwareLicenseGroupAllocationExInfo(model2.TreeKey);
						groupAllocation.SoftwareLicenseID = model.SoftwareLicenseID;
						groupAllocation.Allocated = 0;
						adapter.GroupAllocations.GroupAllocationCollection.Add(groupAllocation);
						UpdateAssignmentHistory(model2, adapter.GroupAllocations.GroupHistoryCollection, DatabaseObject.ModifyStates.Deleted);
					}

					// Updated groups use the same add-or-subtract rule as added groups; only the
					// history state differs.
					foreach (LicenseEnterpriseAssignmentEditModel model2 in model.RelatedGroups.Updated)
					{
						SoftwareLicenseGroupAllocationExInfo groupAllocation = new SoftwareLicenseGroupAllocationExInfo(model2.TreeKey);
						groupAllocation.SoftwareLicenseID = model.SoftwareLicenseID;
						if (model2.AssignmentMethod == (int)SoftwareLicenseGroupAssignmentHistoryTypes.Transferred && model2.TransferredFromGroup == null)
						{
							groupAllocation.Allocated = model2.CurrentEntitlementCount - model2.EntitlementCount;
						}
						else
						{
							groupAllocation.Allocated = model2.CurrentEntitlementCount + model2.EntitlementCount;
						}
						adapter.GroupAllocations.GroupAllocationCollection.Add(groupAllocation);
						UpdateAssignmentHistory(model2, adapter.GroupAllocations.GroupHistoryCollection, DatabaseObject.ModifyStates.Modified);
					}

					// Allocations and history are saved in one call, after all three change sets
					// have been appended.
					relatedGroupAllocationsPersistence.SaveGroupAllocations(adapter);
				}
			}
		}

		/// <summary>
		/// Returns a history entry based on a licesense assignment model
		/// </summary>
		/// <param name="assignment"></param>
		/// <param name="historyCollection"></param>
		/// <param name="state"></param>
		private void UpdateAssignmentHistory(LicenseEnterpriseAssignmentEditModel assignment, SoftwareLicenseGroupAssignmentHistoryCollection historyCollection, DatabaseObject.ModifyStates state)
		{
			SoftwareLicenseGroupAssignmentHistory history = new SoftwareLicenseGroupAssignmentHistory();
			history.GroupExID = assignment.TreeKey;
			history.Comments = assignment.Notes;
			// The timestamp is the current local time when the row is built, not a value taken
			// from the model.
			history.HistoryDate = DateTime.Now;

			// Each known assignment method maps to the history type of the same value; any unknown
			// value is recorded as Added.
			switch (assignment.AssignmentMethod)
			{
				case (int)SoftwareLicenseGroupAssignmentHistoryTypes.Added:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Added;
					break;
				case (int)SoftwareLicenseGroupAssignmentHistoryTypes.Transferred:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Transferred;
					break;
				case (int)SoftwareLicenseGroupAssignmentHistoryTypes.Purchased:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Purchased;
					break;
				case (int)SoftwareLicenseGroupAssignmentHistoryTypes.Usage:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Usage;
					break;
				case (int)SoftwareLicenseGroupAssignmentHistoryTypes.Removed:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Removed;
					break;
				default:
					history.SoftwareLicenseGroupAssignmentHistoryTypeID = (int)SoftwareLicenseGroupAssignmentHistoryTypes.Added;
					break;
			}

			// A transfer with no source group records a negative count and stores the target group
			// as FromGroupExID. For example, entitlement 3 with current 10 gives NumberAdded -3
			// and Total 7. Otherwise NumberAdded is 3 and Total is 13, with the source group as
			// FromGroupExID.
			if (history.SoftwareLicenseGroupAssignmentHistoryTypeID == (int)SoftwareLicenseGroupAssignmentHistoryTypes.Transferred && assignment.TransferredFromGroup == null)
			{
				history.NumberAdded = -1 * assignment.EntitlementCount;
				history.Total = assignment.CurrentEntitlementCount - assignment.EntitlementCount;
				history.FromGroupExID = assignment.TransferredToGroup;
			}
			else
			{
				history.NumberAdded = assignment.EntitlementCount;
				history.Total = assignment.CurrentEntitlementCount + assignment.EntitlementCount;
				history.FromGroupExID = assignment.TransferredFromGroup;
			}

			history.ModifyState = state;
			historyCollection.Add(history);
		}
		
		/// <summary>
		/// Updates the application allocations
		/// </summary>
		/// <param name="model"></param>
		/// <param name="adapter"></param>
		protected virtual void UpdateApplicationsPre(LicenseEditModel model, LicensePropertyAdapter adapter)
		{
			// Added, updated and removed applications are merged into one list of title IDs. Each
			// ID becomes a SoftwareTitleLicenseInfo whose Remove flag is set when the ID is among
			// the removed ones.
			if (model.Applications.HasChanges())
			{
				List<ApplicationListModel> allApplications = model.Applications.Added;
				allApplications.AddRange(model.Applications.Updated);
				allApplications.AddRange(model.Applications.Removed);

				IList<int> ids = allApplications.Select(m => m.SoftwareTitleID).ToList();
				HashSet<int> removedIds = new HashSet<int>(model.Applications.Removed.Select(app => app.SoftwareTitleID));

				SoftwareTitleLicenseInfoCollection titleLicenseInfoCollection = new SoftwareTitleLicenseInfoCollection();
				titleLicenseInfoCollection.AddRange(ids.Select(id =>
				{
					var item = new SoftwareTitleLicenseInfo()
					{
						SoftwareLicenseID = model.SoftwareLicenseID,
						SoftwareTitleID = id,
						Remove = removedIds.Contains(id)
					};
					return item;
				}));
				// License keys are copied only for entries that are kept. The first model with a
				// matching title ID supplies the key.
				foreach (SoftwareTitleLicenseInfo item in titleLicenseInfoCollection)
				{
					ApplicationListModel model2 = allApplications.Where(m => m.SoftwareTitleID == item.SoftwareTitleID).FirstOrDefault();
					if (!item.Remove && model2 != null)
					{
						item.LicenseKeyValueNullable = model2.ApplicationLicenseKey;
					}
				}
				// Nothing is saved here. The related-applications adapter is added to the parent
				// adapter's modified children, so writing it is left to whatever processes that
				// parent adapter.
				var relatedAppsAdapter = new LicenseRelatedApplicationsPropertyAdapter(model.SoftwareLicenseID, model.SoftwareLicenseTypeID, false)
				{
					RelatedApplications = titleLicenseInfoCollection
				};
				adapter.ModifiedChildPropertyAdapters.Add(relatedAppsAdapter);
			}
		}
		
		/// <summary>
		/// Updates the contracts
		/// </summary>
		/// <param name="model"></param>
		private void UpdateContracts(LicenseEditModel model)
		{
			// Sends the whole contract change set as XML, together with the license ID, to a
			// single stored procedure.
			if (model.Contracts.HasChanges())
			{
				this.Session.ExecuteProcedure("SoftwareLicenseContractPaymentScheduleUpdateByTreeGrid",
					model.SoftwareLicenseID, model.Contracts.ToXml());
			}
		}

		/// <summary>
		/// Updates the application rights (second phase, after selection and purchase allocations have been processed)
		/// </summary>
		/// <param name="model"></param>
		/// <param name="adapter"></param>
		protected virtual void UpdateApplicationsPost(LicenseEditModel model, LicensePropertyAdapter adapter)
		{
			// Runs when applications, use rights or per-product use rights changed. It also runs
			// when the copy-version/edition flag changed and the adapter has copying enabled.
			if (model.Applications.HasChanges() || model.HasPropertyChanged(() => model.UseRights) || model.UseRights.SoftwareLicenseProducts.HasChanges()
				|| (adapter.CopyEditionAndVersion && model.HasPropertyChanged(() => model.CopyVersionEdition)))
			{
				// A database procedure re-applies the rights for the adapter's license ID inside a
				// transaction, which is committed explicitly after the call.
				using (Session.DoTransaction(IsolationLevel.Unspecified, false))
				{
					DatabaseLayer.Procedures.ReApplySoftwareTitlesByUpDownGradeRights(this.DatabaseLayer, adapter.LicenseID);
					Session.ExplicitCommitTransaction();
				}
			}
		}

		/// <summary>
		/// Updates the license association with purchase orders
		/// </summary>
		/// <param name="model"></param>
		protected virtual void UpdatePurchases(LicenseEditModel model)
		{
			if (model.Purchases.HasChanges())
			{
				IList<LicensePurchaseEditModel> updateModels = model.Purchases.GetAll();
				// Purchase rows without a detail ID are looked up under 0.
				HashSet<int> purchaseOrderDetailIds = new HashSet<int>(updateModels.Select(p => p.PurchaseOrderDetailID.GetValueOrDefault()));
				// Only removed rows that carry an entitlement transaction ID are collected. Their
				// IDs later mark the matching transaction info as Deleted.
				HashSet<int> removedIds = new HashSet<int>(model.Purchases.Removed
					.Where(pur => pur.EntitlementTransactionIDSpecified)
					.Select(pur => pur.EntitlementTransactionID.GetValueOrDefault()));
				// All referenced purchase order details are read in one query and keyed by detail
				// ID, so each row can be looked up.
				var purchaseDetailsInfo = base.Session.Query<PurchaseOrderDetailInfo>()
					.Where(pur => purchaseOrderDetailIds.Contains(pur.PurchaseOrderDetailID))
					.ToDictionary(p => p.PurchaseOrderDetailID, p => p);
				
				// Each row of the change set yields one transaction info. A row whose detail was
				// not found gets an empty LicensePODetailTransactionInfo.
				LicensePODetailTransactionInfoCollection collection = new LicensePODetailTransactionInfoCollection(
					updateModels.Select(pur => GetLicensePODetailTransactionInfo(pur, model.SoftwareLicenseID,
					    (purchaseDetailsInfo.ContainsKey(pur.PurchaseOrderDetailID.GetValueOrDefault())) ? purchaseDetailsInfo[pur.PurchaseOrderDetailID.GetValueOrDefault()] : null,
                        removedIds)).ToList()
				);
				LicenseRelatedPurchaseOrdersPersistence purOrderPersistence = new LicenseRelatedPurchaseOrdersPersistence(this.DatabaseLayer);
				purOrderPersistence.SaveRelatedPurchaseOrderDetails(collection, new int[] { model.SoftwareLicenseID });

				// After the purchase links are saved, the use rights are flagged as not
				// auto-updated.
				model.UseRights.UseRightsAutoUpdated = false;
			}
		}

		/// <summary>
		/// Returns a populated LicensePODetailTransactionInfo object based upon the LicensePurchaseEditModel
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		private static LicensePODetailTransactionInfo GetLicensePODetailTransactionInfo(LicensePurchaseEditModel model, int softwareLicenseId, PurchaseOrderDetailInfo purchaseOrderDetailInfo, HashSet<int> removedIds)
		{
			// A missing model or purchase detail yields an empty info object rather than null.
			if (model == null || purchaseOrderDetailInfo == null)
				return new LicensePODetailTransactionInfo();
			
			LicensePODetailTransactionInfo info = new LicensePODetailTransactionInfo();
			info.PurchaseOrderDetailID = purchaseOrderDetailInfo.PurchaseOrderDetailID;
			info.SoftwareLicenseID = softwareLicenseId;
			info.PurchaseOrderNo = purchaseOrderDetailInfo.PurchaseOrderNo;
			info.PurchaseOrderDetailName = purchaseOrderDetailInfo.ItemDescription;
			info.PurchaseOrderDate = purchaseOrderDetailInfo.PurchaseOrderDate;
			info.LocationPath = purchaseOrderDetailInfo.LocationPath;
			info.BusinessUnitPath = purchaseOrderDetailInfo.BusinessUnitPath;
			info.CostCenterPath = purchaseOrderDetailInfo.CostCenterPath;
			info.EffectiveQuantity = purchaseOrderDetailInfo.EffectiveQuantity;
			info.Quantity = purchaseOrderDetailInfo.Quantity;
			info.PurchaseOrderDetailType = purchaseOrderDetailInfo.PurchaseOrderDetailType;
			info.PurchaseOrderDetailTypeID = purchaseOrderDetailInfo.PurchaseOrderDetailTypeID;
			info.TotalPrice = purchaseOrderDetailInfo.TotalPrice;
			info.SoftwareSkuTypeIDNullable = purchaseOrderDetailInfo.SoftwareSkuTypeID;
			// Uses the model's adjustment count when it has one, and the detail's effective
			// quantity otherwise. For example, no adjustment and an effective quantity of 5 give
			// 5.
			info.TransactionAdjustment = model.GetAdjustmentCount() ?? purchaseOrderDetailInfo.EffectiveQuantity;
			// If the state is new use 'Select'
			info.EntitlementTransactionStateID = (model.EntitlementTransactionStateID != 0)
				? model.EntitlementTransactionStateID
				: (int)LicensePODetailTransactionInfo.EntitlementTransactionStates.Select;

			info.TransactionAdjustmentDefaultNullable = model.AdjustmentDefault;
			info.AllowMaintenanceGap = model.AllowMaintenanceGap;
			// Missing consumed and upgraded counts become 0.
			info.TotalConsumedCount = purchaseOrderDetailInfo.TotalConsumedCount.GetValueOrDefault();
			info.TotalUpgradedCount = purchaseOrderDetailInfo.TotalUpgradedCount.GetValueOrDefault();
			info.EntitlementTransactionID = model.EntitlementTransactionID.GetValueOrDefault();
			// Rows are marked Deleted only when their transaction ID is in the removed set; all
			// others go out as Unchanged.
			info.ModifyState = removedIds.Contains(model.EntitlementTransactionID.GetValueOrDefault()) ? DatabaseObject.ModifyStates.Deleted : DatabaseObject.ModifyStates.Unchanged;
			return info;
		}

		/// <summary>
		/// Updates the software license products
		/// </summary>
		/// <param name="model"></param>
		/// <param name="adapter"></param>
		protected virtual void UpdateSoftwareProducts(LicenseEditModel model, LicensePropertyAdapter adapter)
		{
			// use rights are now grouped by product
			// need to get that info back into each product record
			var native = ((ILicensingTables)DatabaseLayer).SoftwareLicenseProduct.GetAllBySoftwareLicenseID(model.SoftwareLicenseID);
			// SetDefaultUseRightsValues runs before the model's use-right values are read below.
			SetDefaultUseRightsValues(model);
			// With at most one stored product row, the license-level use rights are copied onto
			// one primary product change. The loop below then saves them like any per-product
			// override.
			if (native.Count <= 1)
			{
				// no need for grids - this is a single application so set up the primary use right and save directly
				int prodID = -1000000001;
				// The stored row's own ID is used when that single row has a non-null
				// SoftwareTitleProductID. Otherwise -1000000001 is kept, and the loop below
				// resolves it to the row whose ID is null.
				if (native.Count(slp => !slp.IsSoftwareTitleProductIDNull) == 1)
				{
					prodID = native.First().SoftwareTitleProductID;
				}
				// Reuses an existing change entry for that product, or adds a new one to Updated,
				// which is the set the loop below reads.
				var primaryUseRightAdapter = model.UseRights.SoftwareLicenseProducts.GetAll().FirstOrDefault(prod => prod.SoftwareTitleProductID == prodID);
				if (primaryUseRightAdapter == null)
				{
					primaryUseRightAdapter = new SoftwareLicenseProductChangesModel { SoftwareTitleProductID = prodID };
					model.UseRights.SoftwareLicenseProducts.Updated.Add(primaryUseRightAdapter);
				}
				// OverrideUseRights must be true, because the loop below saves only Updated
				// entries that have this flag.
				primaryUseRightAdapter.OverrideUseRights = true;
				primaryUseRightAdapter.PrimaryApp = true;
				primaryUseRightAdapter.InheritUpgradeFromContract = model.UseRights.InheritUpgradeFromContract;
				// A null upgrade or downgrade setting is stored as 0, which Convert.ToBoolean
				// later turns into disabled.
				primaryUseRightAdapter.UpgradeEnabled = model.UseRights.UpgradeRights ?? 0;
				primaryUseRightAdapter.UpgradeToVersionID = model.UseRights.UpgradeToVersion.Key;
				primaryUseRightAdapter.UpgradeUntilDate = model.UseRights.UpgradeUntil;
				primaryUseRightAdapter.InheritDowngradeFromContract = model.UseRights.InheritDowngradeFromContract;
				primaryUseRightAdapter.DowngradeEnabled = model.UseRights.DowngradeRights ?? 0;
				primaryUseRightAdapter.DowngradeToVersionID = model.UseRights.DowngradeToVersion.Key;
				primaryUseRightAdapter.DowngradeToEditionID = model.UseRights.DowngradeToEdition.Key;
			}

			if (model.UseRights.SoftwareLicenseProducts.HasChanges())
			{
				// Only save applications that are marked as modified (i.e. have an application level override)
				IEnumerable<SoftwareLicenseProductChangesModel> listModels = model.UseRights.SoftwareLicenseProducts.Updated
					.Where(prod => prod.OverrideUseRights);
				// Only entries matched to stored rows are collected. Entries without a match are
				// skipped, so rows are only modified, never inserted.
				var nativeProductsSave = new SoftwareLicenseProductCollection();
				foreach (var listModel in listModels)
				{
					// first try to find by the product key
					SoftwareLicenseProduct nativeProduct = null;
					if (listModel.SoftwareTitleProductID != -1000000001)
					{
						nativeProduct = native.FirstOrDefault(slp => slp.SoftwareTitleProductID == listModel.SoftwareTitleProductID);
					}
					else // fallback to primary product which may have a blank SoftwareTitleProductID
					{
						nativeProduct = native.FirstOrDefault(slp => slp.IsSoftwareTitleProductIDNull);
					}
					if (nativeProduct != null)
					{
						// The primary product is never measured for compliance and always keeps
						// ratios of 1. Only supplementary products take these values from the
						// model.
						nativeProduct.Supplementary = !listModel.PrimaryApp;
						if (nativeProduct.Supplementary)
						{
							nativeProduct.MeasuredForCompliance = listModel.MeasuredForCompliance;
							nativeProduct.ProductRatio = listModel.ProductRatio;
							nativeProduct.ParentProductRatio = listModel.ParentProductRatio;
						}
						else
						{
							nativeProduct.MeasuredForCompliance = false;
							nativeProduct.ProductRatio = 1;
							nativeProduct.ParentProductRatio = 1;
						}
						// need to set all use rights except for compliance rule which is saved separately with its own screen
						nativeProduct.InheritUpgradeFromContract = listModel.InheritUpgradeFromContract;
						nativeProduct.UpgradeEnabled = Convert.ToBoolean(listModel.UpgradeEnabled);
						// Inheriting upgrade rights from the contract clears the product's own
						// upgrade target.
						if (nativeProduct.InheritUpgradeFromContract)
						{
							nativeProduct.UpgradeToVersion = false;
							nativeProduct.UpgradeToVersionIDNullable = null;
						}
						else
						{
							// The upgrade-to-version flag needs upgrades enabled and an ID other
							// than -1000000002. The ID itself is stored only when the flag is set
							// and the ID is not -1000000001. For example, enabled with ID 42
							// stores 42, while enabled with -1000000001 sets the flag but stores
							// null.
							nativeProduct.UpgradeToVersion = !(listModel.UpgradeToVersionID == -1000000002) && nativeProduct.UpgradeEnabled;
							if (!nativeProduct.UpgradeToVersion || listModel.UpgradeToVersionID == -1000000001)
							{
								nativeProduct.UpgradeToVersionIDNullable = null;
							}
							else
							{
								nativeProduct.UpgradeToVersionID = listModel.UpgradeToVersionID;
							}
							// The until flag follows whether a date was given, but an
							// UpgradeEnabledSelection of 1 clears both the flag and the date.
							nativeProduct.UpgradeUntil = listModel.UpgradeUntilDate.HasValue;
							nativeProduct.UpgradeUntilDateNullable = listModel.UpgradeUntilDate;
							if (listModel.UpgradeEnabledSelection.HasValue && listModel.UpgradeEnabledSelection.GetValueOrDefault() == 1)
							{
								nativeProduct.UpgradeUntil = false;
								nativeProduct.UpgradeUntilDateNullable = null;
							}
						}
						nativeProduct.InheritDowngradeFromContract = listModel.InheritDowngradeFromContract;
						nativeProduct.DowngradeEnabled = Convert.ToBoolean(listModel.DowngradeEnabled);
						// Inheriting downgrade rights from the contract clears both the version
						// target and the edition target.
						if (nativeProduct.InheritDowngradeFromContract)
						{
							nativeProduct.DowngradeToVersion = false;
							nativeProduct.DowngradeToEdition = false;
							nativeProduct.DowngradeToVersionIDNullable = null;
							nativeProduct.DowngradeToEditionIDNullable = null;
						}
						else
						{
                            /*
							 * Any passed in value is valid
							 * The maintenance preprocessor will transform a bad value into an 
							 * acceptable value following the appropriate rules for Maintenance 
							 * and/or CustomRules
							 */
                            nativeProduct.DowngradeToVersion = !(listModel.DowngradeToVersionID == -1000000002);
                            // Unlike the upgrade flag, DowngradeToVersion does not depend on
                            // DowngradeEnabled. The same -1000000002 and -1000000001 rules apply
                            // to both the version and the edition.
                            if (!nativeProduct.DowngradeToVersion || listModel.DowngradeToVersionID == -1000000001)
							{
								nativeProduct.DowngradeToVersionIDNullable = null;
							}
							else
							{
								nativeProduct.DowngradeToVersionIDNullable = listModel.DowngradeToVersionID;
							}
							 
                            /*
							 * Any passed in value is valid.
							 * The maintenance preprocessor will transform a bad value into an 
							 * acceptable value following the appropriate rules for Maintenance 
							 * and/or CustomRules
							 */
							nativeProduct.DowngradeToEdition = !(listModel.DowngradeToEditionID == -1000000002);
							if (!nativeProduct.DowngradeToEdition || listModel.DowngradeToEditionID == -1000000001)
							{
								nativeProduct.DowngradeToEditionIDNullable = null;
							}
							else
							{
								nativeProduct.DowngradeToEditionIDNullable = listModel.DowngradeToEditionID;
							}
						}
                        nativeProductsSave.Add(nativeProduct);
					}
				}

				// The save call is skipped when no product row was matched.
				if (nativeProductsSave.Count > 0)
				{
                    ((ILicensingTables)this.DatabaseLayer).SoftwareLicenseProduct.SaveAll(nativeProductsSave);
				}
			}
		}
	}
}
