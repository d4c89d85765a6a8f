// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the table functions and stored procedures of the enterprise groups.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const int c_LocationGroupTypeID = 1;
        private const int c_CorporateUnitGroupTypeID = 2;
        private const int c_CostCenterGroupTypeID = 3;
        private const int c_CategoryGroupTypeID = 4;
        private const int c_RoleGroupTypeID = 5;

        private static void RegisterEnterpriseGroups()
        {
            XpoSession.RegisterTableFunction("dbo.Tree_GroupTreeModel", (session, args) =>
            {
                var groupTypeIDs = new List<int>();
                for (int i = 1; i < args.Length; i++)
                {
                    if ((bool)args[i])
                    {
                        groupTypeIDs.Add(new[] { c_LocationGroupTypeID, c_CorporateUnitGroupTypeID, c_CostCenterGroupTypeID, c_CategoryGroupTypeID, c_RoleGroupTypeID }[i - 1]);
                    }
                }
                bool includeRoots = (bool)args[0];
                List<GroupEx> groups = session.Query<GroupEx>().Where(g => groupTypeIDs.Contains(g.GroupTypeID)).ToList();
                return groups.Where(g => includeRoots || g.ParentGroupExID != null).OrderBy(g => g.GroupTypeID).ThenBy(g => g.TreePath).Select(g => new GroupTreeModel
                {
                    GroupID = g.GroupID,
                    TreeKey = g.GroupExID,
                    TreeParentKey = g.ParentGroupExID,
                    TreeName = g.GroupCN,
                    TreePath = g.TreePath,
                    TreeLevel = TreeLevel(g),
                    TreeChildCount = groups.Count(c => c.ParentGroupExID == g.GroupExID)
                }).ToList();
            });
            // The tree holds every group of the type: the stand-in keeps no state of the grid's opened nodes, so the
            // group being added to (args[1]) and whether all rows are wanted (args[2]) narrow nothing.
            XpoSession.RegisterTableFunction("dbo.Tree_GroupTreeEditModel", (session, args) =>
            {
                int groupTypeID = (int)args[0];
                List<GroupEx> groups = session.Query<GroupEx>().Where(g => g.GroupTypeID == groupTypeID).ToList();
                Dictionary<string, GroupEx> groupsByKey = groups.ToDictionary(g => g.GroupExID);
                return groups.OrderBy(g => g.TreePath).Select(g => new GroupTreeEditModel
                {
                    GroupID = g.GroupID,
                    ParentGroupID = g.ParentGroupExID != null && groupsByKey.ContainsKey(g.ParentGroupExID) ? groupsByKey[g.ParentGroupExID].GroupID : 0,
                    TreeKey = g.GroupExID,
                    TreeParentKey = g.ParentGroupExID,
                    TreeName = g.GroupCN,
                    Description = g.Comments,
                    TreePath = g.TreePath,
                    Path = g.Path,
                    TreeLevel = TreeLevel(g),
                    TreeChildCount = groups.Count(c => c.ParentGroupExID == g.GroupExID),
                    CanCreate = true,
                    CanModify = g.ParentGroupExID != null,
                    CanDelete = g.ParentGroupExID != null
                }).ToList();
            });

            XpoSession.RegisterView(session =>
            {
                List<GroupEx> groups = session.Query<GroupEx>().ToList();
                Dictionary<string, int> groupIDs = groups.ToDictionary(g => g.GroupExID, g => g.GroupID);
                return groups.Select(g => new EnterpriseGroupModel
                {
                    GroupID = g.GroupID,
                    ParentGroupID = g.ParentGroupExID != null && groupIDs.ContainsKey(g.ParentGroupExID) ? groupIDs[g.ParentGroupExID] : 0,
                    Name = g.GroupCN,
                    Description = g.Comments
                }).ToList();
            });
            // The groups of a type (argument 0) as a callback drop-down offers them: their key with their path.
            XpoSession.RegisterTableFunction("dbo.EnterpriseGroupOptions", (session, args) =>
            {
                int groupTypeID = Convert.ToInt32(args[0]);
                return session.Query<GroupEx>().Where(g => g.GroupTypeID == groupTypeID && g.ParentGroupExID != null).ToList()
                    .Select(g => new KeyValuePair<string, string>(g.GroupExID, g.Path)).ToList();
            });
            XpoSession.RegisterProcedure("dbo.GroupExInsertChild", (session, args) => Row("GroupID", GroupExInsertChild(session, (int)args[0], (string)args[1]).GroupID));
            XpoSession.RegisterProcedure("dbo.GroupExUpdateComments", (session, args) =>
            {
                GroupEx group = EnsureGroup(session, (int)args[0]);
                group.Comments = (string)args[1];
                session.Save(group);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.GroupExRename", (session, args) =>
            {
                GroupEx group = EnsureGroup(session, (int)args[0]);
                group.GroupCN = (string)args[1];
                UpdatePaths(session, group);
                return null;
            });
            XpoSession.RegisterProcedure("dbo.GroupDeleteAndChildren", (session, args) =>
            {
                GroupEx group = EnsureGroup(session, (int)args[0]);
                List<GroupEx> deleted = session.Query<GroupEx>().Where(g => g.GroupExID.StartsWith(group.GroupExID, StringComparison.Ordinal)).ToList();
                var deletedIDs = new HashSet<int>(deleted.Select(g => g.GroupID));
                foreach (RoleEnterpriseScope scope in session.Query<RoleEnterpriseScope>().Where(s => deletedIDs.Contains(s.GroupID)).ToList())
                {
                    session.Delete(scope);
                }
                foreach (GroupExPathCultureType path in session.Query<GroupExPathCultureType>().Where(p => deletedIDs.Contains(p.GroupID)).ToList())
                {
                    session.Delete(path);
                }
                foreach (GroupEx child in deleted)
                {
                    session.Delete(child);
                }
                return null;
            });
        }

        /// <summary>
        /// dbo.GroupGetAllRolesInEnterpriseScopeFilterByGroupID: the roles whose enterprise scope holds the group, or
        /// one of the groups below it.
        /// </summary>
        internal static GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(XpoSession session, int groupID)
        {
            var roles = new GroupExtendedCollection();
            GroupEx group = session.GetObjectByKey<GroupEx>(groupID);
            if (group == null)
            {
                return roles;
            }
            var groupIDs = new HashSet<int>(session.Query<GroupEx>().Where(g => g.GroupExID.StartsWith(group.GroupExID, StringComparison.Ordinal)).Select(g => g.GroupID));
            var roleIDs = new HashSet<int>(session.Query<RoleEnterpriseScope>().Where(s => groupIDs.Contains(s.GroupID)).Select(s => s.RoleGroupID));
            roles.AddRange(session.Query<GroupEx>().Where(g => g.GroupTypeID == c_RoleGroupTypeID && roleIDs.Contains(g.GroupID))
                .Select(g => new GroupExtended { GroupID = g.GroupID, GroupCN = g.GroupCN }));
            return roles;
        }

        /// <summary>
        /// dbo.AssignRegionToLocations and dbo.RemoveRegionFromLocations: sets the region of the locations whose
        /// GroupExIDs the comma-separated list holds (clears it for null); returns how many locations it set.
        /// </summary>
        internal static int SetRegionOfLocations(XpoSession session, string groupIDs, int? regionID)
        {
            var groupExIDs = new HashSet<string>((groupIDs ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()));
            List<GroupEx> locations = session.Query<GroupEx>().Where(g => g.GroupTypeID == c_LocationGroupTypeID && groupExIDs.Contains(g.GroupExID)).ToList();
            foreach (GroupEx location in locations)
            {
                location.RegionID = regionID;
                session.Save(location);
            }
            return locations.Count;
        }

        /// <summary>
        /// dbo.GroupExInsertChild: a new group under the parent, of the parent's type, numbered after its siblings.
        /// </summary>
        private static GroupEx GroupExInsertChild(XpoSession session, int parentGroupID, string name)
        {
            GroupEx parent = EnsureGroup(session, parentGroupID);
            int number = session.Query<GroupEx>().Where(g => g.ParentGroupExID == parent.GroupExID)
                .Select(g => Int32.Parse(g.GroupExID.Substring(parent.GroupExID.Length).TrimEnd('.')))
                .DefaultIfEmpty(0).Max() + 1;
            var group = new GroupEx
            {
                GroupExID = parent.GroupExID + number + ".",
                ParentGroupExID = parent.GroupExID,
                GroupTypeID = parent.GroupTypeID,
                GroupCN = name,
                Path = parent.Path + ":" + name,
                TreePath = parent.TreePath + "/" + name
            };
            session.Save(group);
            SavePathsInEveryCulture(session, group);
            return group;
        }

        /// <summary>
        /// Keeps the group's paths, as the group's paths are named, in every language that a connection has: the
        /// database's languages, and the thread's, which a connection has where its operator saved none.
        /// </summary>
        private static void SavePathsInEveryCulture(XpoSession session, GroupEx group)
        {
            foreach (string culture in session.Query<ComplianceCultureType>().Select(c => c.CultureType).ToList().Union(new[] { CultureInfo.CurrentUICulture.Name }))
            {
                GroupExPathCultureType paths = session.Query<GroupExPathCultureType>().FirstOrDefault(p => p.GroupID == group.GroupID && p.CultureType == culture)
                    ?? new GroupExPathCultureType { GroupID = group.GroupID, CultureType = culture };
                paths.Path = group.Path;
                paths.TreePath = group.TreePath;
                session.Save(paths);
            }
        }

        /// <summary>
        /// Makes the paths of the group, and of the groups below it, from the names of their groups.
        /// </summary>
        private static void UpdatePaths(XpoSession session, GroupEx group)
        {
            Dictionary<string, GroupEx> groupsByKey = session.Query<GroupEx>().ToDictionary(g => g.GroupExID);
            foreach (GroupEx changed in groupsByKey.Values.Where(g => g.GroupExID.StartsWith(group.GroupExID, StringComparison.Ordinal)).OrderBy(TreeLevel))
            {
                GroupEx parent = changed.ParentGroupExID != null && groupsByKey.ContainsKey(changed.ParentGroupExID) ? groupsByKey[changed.ParentGroupExID] : null;
                changed.Path = parent == null ? changed.GroupCN : parent.Path + ":" + changed.GroupCN;
                changed.TreePath = parent == null ? changed.GroupCN : parent.TreePath + "/" + changed.GroupCN;
                session.Save(changed);
                SavePathsInEveryCulture(session, changed);
            }
        }

        private static GroupEx EnsureGroup(XpoSession session, int groupID)
        {
            return session.EnsureObjectByKey<GroupEx>(groupID);
        }

        /// <summary>
        /// The depth of the group in its tree: 1 for a root.
        /// </summary>
        private static int TreeLevel(GroupEx group)
        {
            return group.GroupExID.Count(c => c == '.');
        }
    }
}
