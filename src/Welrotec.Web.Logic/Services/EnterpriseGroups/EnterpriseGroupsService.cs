/*
 * Reads and edits the enterprise group tree held in the compliance database. Read methods return
 * GridQueryable wrappers whose callback first sets a group table function on the session and then
 * asks the wrapper for a tree queryable. Edits call stored procedures inside a session transaction
 * that is committed explicitly. AddGroup, SaveGroup and DeleteGroups first look the group up
 * through GetGroup and act only when its CanCreate, CanModify or CanDelete flag allows.
 * GetAllGroups also hands SetGrid to the grid, which replays grid actions on snapshot rows so the
 * displayed tree matches those edits. The combo box helpers wrap a stored options query in paging
 * or exact-match SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Autofac;
using DevExpress.Xpo.DB;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using System.Collections;
using DevExpress.Data.Filtering;
using Welrotec.Web.Core.Caching;

namespace Welrotec.Web.Logic.Services.EnterpriseGroups
{
	public class EnterpriseGroupsService : LogicServiceBase<IEnterpriseGroupsService>, IEnterpriseGroupsService
	{
		public EnterpriseGroupsService(IComplianceDatabaseLayer databaseLayer)
			: base(databaseLayer)
		{
		}

		public IEnumerable<GroupTreeModel> SearchForGroups(String searchText)
		{
			return SearchForGroups(searchText, true, true, true, true, true, false);
		}

		public IEnumerable<GroupTreeModel> SearchForGroups(String searchText, Boolean includeRoots = false, Boolean includeLocations = false, Boolean includeCorporateUnits = false, Boolean includeCostCenters = false, Boolean includeCategories = false, Boolean includeRoles = false)
		{
			// The callback runs when the grid is queried, not here, so the table function flags
			// are set just before the tree query reads them. The tree argument is 1 when roots are
			// included and 2 otherwise; the short overload passes 1.
			var grids = new GridQueryable<GroupTreeModel>(Session.Query<GroupTreeModel>(), searchText, (wrapper, queryable) =>
			{
				Session.SetGroupExTableFunction(includeRoots, includeLocations, includeCorporateUnits, includeCostCenters, includeCategories, includeRoles);
				return wrapper.GetTreeQueryable(queryable, (includeRoots ? 1 : 2));
			});

			return grids;
		}

		public IEnumerable<LicensesEntitlementGroupModel> SearchForRelatedEntitlementGroups(String searchText, Boolean includeLocations = false, Boolean includeCorporateUnits = false, Boolean includeCostCenters = false)
		{
			List<LicensesEntitlementGroupModel> groups = new List<LicensesEntitlementGroupModel>();
			LicensesEntitlementGroupModel grp = new LicensesEntitlementGroupModel();

			grp.TreeKey = "1.4.";
			grp.TreeName = "Test";
			grp.TreeLevel = 1;
			grp.AssignedLocal = 3;
			groups.Add(grp);

			return groups;
		}

		public IEnumerable<GroupTreeEditModel> GetAllGroups(Int32 groupTypeId, string addingToId = null)
		{
			// The group type, the optional adding-to ID and the wrapper's IncludeAllRows flag
			// choose the edit table function's rows. SetGrid is passed as the handler for grid
			// actions on the snapshot session.
			var grids = new GridQueryable<GroupTreeEditModel>(Session.Query<GroupTreeEditModel>(), (wrapper, queryable) =>
			{
				Session.SetGroupExEditTableFunction(groupTypeId, addingToId, wrapper.IncludeAllRows);
				return wrapper.GetTreeQueryable(queryable, 1);
			},
				SetGrid);

			return grids;
		}

		public GroupTreeEditModel GetGroup(Int32 groupId)
		{
			// The group is loaded only to learn its type. The whole tree of that type is then
			// searched for the matching GroupID. Returns null when the key is unknown or the group
			// is not in that tree.
			var grp = Session.GetObjectByKey<GroupEx>(groupId);

			if (grp == null)
				return null;

			var grpTreeEditModel = GetAllGroups(grp.GroupTypeID).AsQueryable()
				.Where(grpNode => grpNode.GroupID == groupId).FirstOrDefault();
			return grpTreeEditModel;
		}

		public GroupTreeEditModel GetGroup(String groupExId)
		{
			// The lookup is by the GroupExID field, and the tree row is matched by TreeKey, so
			// tree keys hold GroupExID values.
			var grp = Session.GetObjectByField<GroupEx>("GroupExID", groupExId);

			if (grp == null)
				return null;

			var grpTreeEditModel = GetAllGroups(grp.GroupTypeID).AsQueryable()
				.Where(grpNode => grpNode.TreeKey == groupExId).FirstOrDefault();
			return grpTreeEditModel;
		}

		public IEnumerable<String> GetGroupNames(IEnumerable<String> groupExIds)
		{
			// Null or empty input returns an empty array without a query. Otherwise names come
			// back sorted by GroupCN; IDs with no matching group add nothing.
			if (groupExIds != null && groupExIds.Any())
			{
				var inOperator = new InOperator("GroupExID", groupExIds);
				var groupNames = Session.GetObjects<GroupEx>(inOperator)
					.OrderBy(group => group.GroupCN).Select(group => group.GroupCN).ToList();
				return groupNames;
			}
			return new String[0];
		}

		public Boolean IsGroupNameUnique(GroupTreeEditModel @group)
		{
			// A name is unique when no other group under the same parent key has it. Excluding the
			// group's own key lets a save that keeps its current name pass.
			return (!Session.Query<GroupEx>().Any(other => other.ParentGroupExID == @group.TreeParentKey && other.GroupCN == @group.TreeName && other.GroupExID != @group.TreeKey));
		}

		public void AddGroup(GroupTreeEditModel @group)
		{
			Ensure.ArgumentNotNull("group", @group);

			// Does nothing, without error, when the parent is missing or CanCreate is false. The
			// insert procedure's new ID is read from the first cell of the first row of the first
			// result set. A missing ID becomes 0. The description is written only when non-empty.
			// After the commit, GroupID and TreeKey are copied back onto the caller's model.
			using (var transaction = Session.DoTransaction())
			{
				var parentGroup = GetGroup(@group.ParentGroupID);
				if (parentGroup != null && parentGroup.CanCreate)
				{
					var added = Session.ExecuteProcedure("dbo.GroupExInsertChild", new Object[]
						{ 
							@group.ParentGroupID,
							@group.TreeName
						});
					var groupId = added.ResultSet.FirstOrDefault().Rows.FirstOrDefault().Values.FirstOrDefault() as Int32?;
					var groupExId = Session.EnsureObjectByKey<GroupEx>(groupId ?? 0).GroupExID;
					
					if (!String.IsNullOrEmpty(@group.Description))
						Session.ExecuteProcedure("dbo.GroupExUpdateComments", new Object[] { groupId, @group.Description });

					Session.ExplicitCommitTransaction();

					@group.GroupID = groupId ?? 0;
					@group.TreeKey = groupExId;
				}
			}
		}

		public void SaveGroup(GroupTreeEditModel @group)
		{
			Ensure.ArgumentNotNull("group", @group);

			using (var transaction = Session.DoTransaction())
			{
				// Compared against the stored tree row, so each procedure runs only for a field
				// that changed; unchanged input still commits and clears the session.
				var originalGroup = GetGroup(@group.GroupID);
				if (originalGroup != null && originalGroup.CanModify)
				{
					//Can only save if these values actually changed
					if (@group.TreeName != originalGroup.TreeName)
					{
						Session.ExecuteProcedure("dbo.GroupExRename", new Object[] { originalGroup.GroupID, @group.TreeName });
					}
					if (@group.Description != originalGroup.Description)
					{
						Session.ExecuteProcedure("dbo.GroupExUpdateComments", new Object[] { originalGroup.GroupID, @group.Description });
					}

					Session.ExplicitCommitTransaction();

					Session.Clear();
				}
			}
		}
		

		public void DeleteGroups(IEnumerable<String> groupExIds, out IEnumerable<String> usedByRoles)
		{
			// Unknown groups and groups without CanDelete are skipped. A group that any
			// enterprise-scope role still references is not deleted; instead the GroupCN values of
			// the returned rows are appended to usedByRoles. They are made distinct by GroupID and
			// GroupCN, so two groups sharing a name both appear. Null input deletes nothing but
			// still commits.
			using (var transaction = Session.DoTransaction())
			{
				usedByRoles = Enumerable.Empty<String>();

				foreach (var groupExId in groupExIds ?? new String[0])
				{
					var group = GetGroup(groupExId);
					if (group != null && group.CanDelete)
					{
						var roles = DatabaseLayer.Procedures.GroupGetAllRolesInEnterpriseScopeFilterByGroupID(group.GroupID);
						if (roles.Count <= 0)
						{
                            Session.ExecuteProcedure("dbo.GroupDeleteAndChildren", new Object[] { group.GroupID });
						}
						else
						{
							usedByRoles = usedByRoles.Concat(roles.Where(r => r != null).Where(r => !string.IsNullOrEmpty(r.GroupCN))
								.Select(r => new { GroupID = r.GroupID, GroupCN = r.GroupCN }).Distinct()
								.Select(k => k.GroupCN)).ToList();
						}
					}
				}

				Session.ExplicitCommitTransaction();
			}
		}

		public Boolean AssignRegionToLocations(List<String> locationGroupIDs, int regionID)
		{
			var success = false;
			// Each ID is trimmed and the IDs are joined with commas, e.g. [" 12", "15 "] becomes
			// "12,15". Success means the procedure returned a value above zero.
			locationGroupIDs = locationGroupIDs.Select(l => l.Trim()).ToList();
			var groupIDs = String.Join(",", locationGroupIDs);

			if (DatabaseLayer.Procedures.AssignRegionToLocations(groupIDs, regionID) > 0)
			{
				success = true;
			}
			return success;
		}

		public Boolean RemoveRegionFromLocations(List<String> locationGroupIDs)
		{

			var success = false;
			// Same trimming and joining as AssignRegionToLocations; true only when the procedure
			// returns more than zero.
			locationGroupIDs = locationGroupIDs.Select(l => l.Trim()).ToList();
			var groupIDs = String.Join(",", locationGroupIDs);

			if (DatabaseLayer.Procedures.RemoveRegionFromLocations(groupIDs) > 0)
			{
				success = true;
			}

			return success;
		}

		public IEnumerable<TModel> GetAll<TModel>() where TModel : EnterpriseGroupModel
		{
			return Session.Query<TModel>().OrderBy(gr => gr.Name).AsTypedEnumerable();
		}

		public string GetGroupExPathI18N(Int32 groupID)
		{
			// Uses the single current culture row; SingleOrDefault throws if there is more than
			// one. Null means no localised path, and SetGrid then falls back to the group's own
			// Path.
			CurrentCultureType singleCurrentCultureType = DatabaseLayer.CurrentCultureType.GetAll().SingleOrDefault();
			GroupExPathCultureType groupExPathType = DatabaseLayer.GroupExPathCultureType.GetByGroupIDCultureType(groupID, singleCurrentCultureType.CultureType);
			if (groupExPathType != null)
				return groupExPathType.Path;
			else
				return null;
		}

		public string GetGroupExTreePathI18N(Int32 groupID)
		{
			// Same culture lookup as GetGroupExPathI18N, returning TreePath instead of Path.
			CurrentCultureType singleCurrentCultureType = DatabaseLayer.CurrentCultureType.GetAll().SingleOrDefault();
			GroupExPathCultureType groupExPathType = DatabaseLayer.GroupExPathCultureType.GetByGroupIDCultureType(groupID, singleCurrentCultureType.CultureType);
			if (groupExPathType != null)
				return groupExPathType.TreePath;
			else
				return null;
		}

		/// <summary>
		/// Marked for tenant-scoped caching. SingleOrDefault gives null for an unknown column and
		/// throws if the column name appears twice.
		/// </summary>
		[Cache(CacheScope.Tenant)]
		public string GetSearchTypeColumnOptionsSql(string columnName)
		{
			return Session.Query<ComplianceSearchTypeColumn>().Where(x => x.ColumnName == columnName).Select(x => x.SelectOptionsSQL).SingleOrDefault();
		}

		public IList<KeyValuePair<Object, String>> GetItemsRequestedByFilterCondition(int beginIndex, int endIndex, string filter, string optionsSql)
		{
			// An empty filter becomes null, so the wrapper's "@Filter IS NULL" branch keeps every
			// row; otherwise the filter is escaped for LIKE. The indexes are inclusive row numbers
			// starting at 1, e.g. 11 and 20 return the second page of ten. Both ID and DefaultName
			// are cast to string, so a non-string ID column throws. The reader is disposed even
			// when loading fails.
			string sql = m_selectByFilterSqlWrapper(optionsSql);
			Dictionary<string, object> parameters = new Dictionary<string, object>() 
			{ 
				{ "@Filter", string.IsNullOrEmpty(filter) ? null : QueryEscape.EscapeLikeString(filter, false, true) },
				{ "@StartIndex", beginIndex },
				{ "@EndIndex", endIndex }
			};
			List<KeyValuePair<object, string>> comboboxItems = null;

			var reader = this.Session.GetReaderFromSql(sql, parameters);
			try
			{
				DataTable dataTable = new DataTable();
				dataTable.Load(reader);
				comboboxItems = dataTable.Rows.Cast<DataRow>().Select(row => new KeyValuePair<object, string>((string)row["ID"], (string)row["DefaultName"])).ToList();
			}
			finally
			{
				if (reader != null)
					reader.Dispose();
			}

			return comboboxItems;
		}

		public IList<KeyValuePair<Object, String>> GetItemRequestedByValue(object value, string optionsSql)
		{
			// Matches DefaultName exactly and takes TOP 1, so at most one item is returned. A
			// value that is not a string becomes a null @Value, which matches no row under
			// standard null comparison.
			string sql = m_selectByValueSqlWrapper(optionsSql);
			Dictionary<string, object> parameters = new Dictionary<string, object>() 
			{ 
				{ "@Value", value as string }
			};
			List<KeyValuePair<object, string>> comboboxItems = null;

			var reader = this.Session.GetReaderFromSql(sql, parameters);
			try
			{
				DataTable dataTable = new DataTable();
				dataTable.Load(reader);
				comboboxItems = dataTable.Rows.Cast<DataRow>().Select(row => new KeyValuePair<object, string>((string)row["ID"], (string)row["DefaultName"])).ToList();
			}
			finally
			{
				if (reader != null)
					reader.Dispose();
			}

			return comboboxItems;
		}

		/// <summary>
		/// Strips from "ORDER BY" to the end of that line, because "." skips newlines. SQL Server
		/// rejects ORDER BY inside a derived table without TOP, and ordering comes from ROW_NUMBER
		/// over DefaultName instead.
		/// </summary>
		private static readonly Regex m_orderByRegex = new Regex(@"ORDER BY .+", RegexOptions.Compiled);
		/// <summary>
		/// Filters on DefaultName, numbers the surviving rows by DefaultName, and returns only the
		/// rows whose RowID falls between the start and end indexes, sorted by name.
		/// </summary>
		private static Func<string, string> m_selectByFilterSqlWrapper = s =>
		{
			var cleanedSql = m_orderByRegex.Replace(s, string.Empty);
			return string.Format(@"WITH cte AS (SELECT t.*, ROW_NUMBER() OVER (ORDER BY t.DefaultName) AS RowID FROM ({0}) t WHERE (@Filter IS NULL OR DefaultName LIKE '%' + @Filter + '%'))
					  SELECT ID, DefaultName FROM cte WHERE (RowID BETWEEN @StartIndex AND @EndIndex) ORDER BY DefaultName", cleanedSql);
		};
		private static Func<string, string> m_selectByValueSqlWrapper = s => {
			var cleanedSql = m_orderByRegex.Replace(s, string.Empty);
			return string.Format(@"WITH cte AS (SELECT t.*, ROW_NUMBER() OVER (ORDER BY t.DefaultName) AS RowID FROM ({0}) t) 
					  SELECT TOP 1 ID, DefaultName FROM cte WHERE DefaultName = @Value", cleanedSql);
		};

		/// <summary>
		/// Removes any placeholder rows with IsAdding first, so at most one placeholder exists at a
		/// time. Each action runs in a transaction that locks the snapshot table for this element
		/// type.
		/// </summary>
		private void SetGrid(GridQueryable<GroupTreeEditModel> wrapper, IQueryable<GroupTreeEditModel> queryable, XpoSession snapshotSession, String queryContext)
		{
			// Ensure adding rows are removed before continuing
			snapshotSession.DeleteObjectsByField(queryable.ElementType, "IsAdding", true);

			var gridAction = wrapper.GridAction;
			switch ((String)gridAction)
			{
				// Inserts a blank placeholder child under the first action key. Its key is "-"
				// plus the parent key, e.g. parent "1.4." gives "-1.4.", and its level is the
				// parent's plus one. An unknown parent key throws on the null parent.
				case "adding":
					using (var transaction = snapshotSession.DoTransactionWithTableLock(queryable.ElementType.Name, ensureObjectType: true))
					{
						var parentKey = wrapper.GridActionKeys.Cast<string>().First();
						var parent = queryable.FirstOrDefault(grp => grp.TreeKey == parentKey);

						var newGrp = new GroupTreeEditModel
						{
							TreeKey = string.Format("-{0}", parent.TreeKey),
							TreeName = String.Empty,
							TreePath = parent.TreePath,
							TreeLevel = parent.TreeLevel + 1,
							ParentGroupID = parent.GroupID,
							TreeParentKey = parent.TreeKey,
							IsAdding = true
						};
                        
						snapshotSession.SaveBulk(new[] { newGrp }, ensureObjectType: queryable.ElementType.Name, hatchOptimised: true);						
						snapshotSession.ExplicitCommitTransaction();
					}
					break;
				// Uses the first action key only. The row is found through the wrapper and
				// replaced by its snapshot copy when one exists. After it is saved, the parent's
				// child count is recounted from the snapshot.
				case "add":
					// Name gets saved on update, attempt to get an existing newly added node to update its tree info, assuming set of added row keys is 1

					using (var transaction = snapshotSession.DoTransactionWithTableLock(queryable.ElementType.Name, ensureObjectType: true))
					{
                        var newKey = wrapper.GridActionKeys.Cast<string>().First();
					    var newGroup = wrapper.FirstOrDefault(grp => grp.TreeKey == newKey);

						if (newGroup != null)
						{
							newGroup = queryable.FirstOrDefault(grp => grp.TreeKey == newKey) ?? newGroup;
							snapshotSession.SaveBulk(new[] { newGroup }, ensureObjectType: queryable.ElementType.Name, hatchOptimised: true);
							var parentGroup = queryable.First(grp => grp.TreeKey == newGroup.TreeParentKey);
							parentGroup.TreeChildCount = queryable.Count(grp => grp.TreeParentKey == parentGroup.TreeKey);

							snapshotSession.SaveBulk(new[] { parentGroup }, ensureObjectType: queryable.ElementType.Name, hatchOptimised: true);
						}

						snapshotSession.ExplicitCommitTransaction();
					}
					break;
				case "update":
					using (var transaction = snapshotSession.DoTransactionWithTableLock(queryable.ElementType.Name, ensureObjectType: true))
					{
						// StartsWith matches each key and all its descendants, e.g. "1.4." also
						// selects "1.4.2.". Name, comments and paths are refreshed from the stored
						// groups, preferring the localised paths. Rows with no stored group are
						// saved unchanged.
						var updatedGroups = wrapper.GridActionKeys.Cast<string>()
							.SelectMany(key => queryable.Where(grp => grp.TreeKey.StartsWith(key))).ToList();
						var updatedGroupKeys = updatedGroups.Select(grp => grp.TreeKey);
						var realGroups = Session.Query<GroupEx>().Where(grp => updatedGroupKeys.Contains(grp.GroupExID)).ToDictionary(grp => grp.GroupExID);

						updatedGroups.ForEach(grp =>
						{
							GroupEx realGroup = null;
							if (realGroups.TryGetValue(grp.TreeKey, out realGroup))
							{
								grp.TreeName = realGroup.GroupCN;
								grp.Description = realGroup.Comments;
								grp.TreePath = GetGroupExTreePathI18N(realGroup.GroupID) ?? realGroup.TreePath;
								grp.Path = GetGroupExPathI18N(realGroup.GroupID) ?? realGroup.Path;
							}
						});

						snapshotSession.SaveBulk(updatedGroups, ensureObjectType: queryable.ElementType.Name, hatchOptimised: true);
						snapshotSession.ExplicitCommitTransaction();
					}
					break;
				case "delete":
					using (var transaction = snapshotSession.DoTransactionWithTableLock(queryable.ElementType.Name, ensureObjectType: true))
					{
						// The same prefix match removes whole subtrees. Parent keys that were
						// deleted themselves are dropped. Each remaining parent's child count is
						// recounted after the delete, so it excludes removed rows.
						var deletedKeys = wrapper.GridActionKeys.Cast<string>()
							.SelectMany(key => queryable.Where(grp => grp.TreeKey.StartsWith(key)).Select(grp => grp.TreeKey)).ToList();
						snapshotSession.DeleteObjectsByKey(queryable.ElementType, deletedKeys);

						var parentKeys = deletedKeys.Select(key => Conversion.GetParentKey(key, '.'))
							.Except(deletedKeys).ToList();

						var parents = queryable.Where(grp => parentKeys.Contains(grp.TreeKey));
						foreach (var parent in parents)
						{
							parent.TreeChildCount = queryable.Count(grp => grp.TreeParentKey == parent.TreeKey);
						}
						snapshotSession.SaveBulk(parents, ensureObjectType: queryable.ElementType.Name, hatchOptimised: true);

						snapshotSession.ExplicitCommitTransaction();
					}
					break;
			}
		}
	}
}
