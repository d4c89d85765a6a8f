using System;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Creates, reads and renames the groups of the group trees (roles among them).
    /// </summary>
    public class GroupPersistence
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public GroupPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Creates a group of the name beneath the parent group, in the parent's tree.
        /// </summary>
        public GroupExtended Create(int parentGroupID, string name)
        {
            GroupEx parent = m_DatabaseLayer.GroupEx.GetByGroupID(parentGroupID);
            if (parent == null)
            {
                throw new ArgumentException("No group has the ID " + parentGroupID, "parentGroupID");
            }
            // The new group is numbered after the highest-numbered child, so that no key is given twice after a deletion.
            int lastChild = m_DatabaseLayer.Session.Query<GroupEx>().AsEnumerable()
                .Where(g => g.ParentGroupExID == parent.GroupExID && g.GroupExID != null)
                .Select(g => Int32.Parse(g.GroupExID.Substring(parent.GroupExID.Length).TrimEnd('.')))
                .DefaultIfEmpty(0).Max();
            var group = new GroupEx
            {
                GroupExID = parent.GroupExID + (lastChild + 1) + ".",
                ParentGroupExID = parent.GroupExID,
                GroupTypeID = parent.GroupTypeID,
                GroupCN = name,
                Path = name,
                TreePath = parent.TreePath + "/" + name
            };
            m_DatabaseLayer.Session.Save(group);
            return ToGroupExtended(group);
        }

        /// <summary>
        /// The group, or null where none has the ID.
        /// </summary>
        public GroupExtended GetByGroupID(int groupID)
        {
            GroupEx group = m_DatabaseLayer.GroupEx.GetByGroupID(groupID);
            return group == null ? null : ToGroupExtended(group);
        }

        public void Rename(int groupID, string name)
        {
            GroupEx group = m_DatabaseLayer.GroupEx.GetByGroupID(groupID);
            group.GroupCN = name;
            group.Path = name;
            group.TreePath = group.TreePath.Substring(0, group.TreePath.LastIndexOf('/') + 1) + name;
            m_DatabaseLayer.Session.Save(group);
        }

        private static GroupExtended ToGroupExtended(GroupEx group)
        {
            return new GroupExtended { GroupID = group.GroupID, GroupType = (EGroupType)group.GroupTypeID, Path = group.Path };
        }
    }
}
