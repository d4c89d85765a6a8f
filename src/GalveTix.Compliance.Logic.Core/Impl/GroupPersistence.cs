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
            int children = m_DatabaseLayer.Session.Query<GroupEx>().AsEnumerable()
                .Count(g => g.GroupExID != null && g.GroupExID.StartsWith(parent.GroupExID, StringComparison.Ordinal)
                    && g.GroupExID.Length > parent.GroupExID.Length
                    && g.GroupExID.Substring(parent.GroupExID.Length).TrimEnd('.').IndexOf('.') < 0);
            var group = new GroupEx
            {
                GroupExID = parent.GroupExID + (children + 1) + ".",
                GroupTypeID = parent.GroupTypeID,
                Path = name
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
            group.Path = name;
            m_DatabaseLayer.Session.Save(group);
        }

        private static GroupExtended ToGroupExtended(GroupEx group)
        {
            return new GroupExtended { GroupID = group.GroupID, GroupType = (EGroupType)group.GroupTypeID, Path = group.Path };
        }
    }
}
