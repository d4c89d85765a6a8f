using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Core.Models
{
    public static class XpoSessionExtensions
    {
        /// <summary>
        /// Makes the class read, in this session, a table function that takes the unsaved changes of a
        /// related list as its last argument (<c>@Changes</c>), after the arguments for its placeholders.
        /// </summary>
        public static void SetChangesTableFunction<T, TKey>(this XpoSession session, string tableFunction, ListChanges<TKey> changes, params object[] args)
        {
            session.OverrideTableName<T>(tableFunction, (args ?? new object[0]).Concat(new object[] { changes ?? new ListChanges<TKey>() }).ToArray());
        }

        /// <summary>
        /// Makes the next query in this session read a table function that takes the unsaved changes of a
        /// related list of keys as its last argument (<c>@Changes</c>), after the arguments for its placeholders.
        /// </summary>
        public static void SetChangesTableFunction<TKey>(this XpoSession session, string tableFunction, ListChanges<TKey> changes, params object[] args)
        {
            session.OverrideNextTableName(tableFunction, (args ?? new object[0]).Concat(new object[] { changes ?? new ListChanges<TKey>() }).ToArray());
        }

        /// <summary>
        /// Makes the next query in this session read a table function that takes the unsaved changes of a
        /// related list of rows as its last argument (<c>@Changes</c>), after the arguments for its placeholders.
        /// </summary>
        public static void SetChangesTableFunction<TKey, TModel>(this XpoSession session, string tableFunction, ListChanges<TKey, TModel> changes, params object[] args)
        {
            session.OverrideNextTableName(tableFunction, (args ?? new object[0]).Concat(new object[] { changes ?? new ListChanges<TKey, TModel>() }).ToArray());
        }

        /// <summary>
        /// Makes the class read, in this session, a table function that takes the unsaved changes of a
        /// related list of rows with integer keys as its last argument (<c>@Changes</c>), after the arguments for its placeholders.
        /// </summary>
        public static void SetChangesTableFunction<T, TModel>(this XpoSession session, string tableFunction, ListChanges<int, TModel> changes, params object[] args)
        {
            session.OverrideTableName<T>(tableFunction, (args ?? new object[0]).Concat(new object[] { changes ?? new ListChanges<int, TModel>() }).ToArray());
        }

        /// <summary>
        /// Makes the class read, in this session, a table function that takes the unsaved changes of a
        /// related list of rows as its last argument (<c>@Changes</c>), after the arguments for its placeholders.
        /// </summary>
        public static void SetChangesTableFunction<T, TKey, TModel>(this XpoSession session, string tableFunction, ListChanges<TKey, TModel> changes, params object[] args)
        {
            session.OverrideTableName<T>(tableFunction, (args ?? new object[0]).Concat(new object[] { changes ?? new ListChanges<TKey, TModel>() }).ToArray());
        }

        /// <summary>
        /// Makes the class read, in this session, a table function that takes the level of the enterprise
        /// groups by which it groups its rows, and the groups that it is limited to as its last argument (<c>@Groups</c>).
        /// </summary>
        public static void SetGroupFilterTableFunction<T>(this XpoSession session, string tableFunction, IEnumerable<string> groups, int groupLevel)
        {
            session.OverrideTableName<T>(tableFunction, groupLevel, (groups ?? Enumerable.Empty<string>()).ToList());
        }

        /// <summary>
        /// Makes <see cref="GroupTreeModel"/> read, in this session, the tree of the enterprise groups of the kinds chosen.
        /// </summary>
        public static void SetGroupExTableFunction(this XpoSession session, bool includeRoots, bool includeLocations, bool includeCorporateUnits, bool includeCostCenters, bool includeCategories, bool includeRoles)
        {
            session.OverrideTableName<GroupTreeModel>("dbo.Tree_GroupTreeModel({0}, {1}, {2}, {3}, {4}, {5})",
                includeRoots, includeLocations, includeCorporateUnits, includeCostCenters, includeCategories, includeRoles);
        }

        /// <summary>
        /// Makes <see cref="GroupTreeEditModel"/> read, in this session, the tree of the enterprise groups of one type.
        /// </summary>
        /// <param name="addingToId">The group being added to, as "GroupType|GroupId"; null for a new entry.</param>
        /// <param name="includeAllRows">Whether the grid shows all rows, rather than those that it has opened.</param>
        public static void SetGroupExEditTableFunction(this XpoSession session, int groupTypeId, string addingToId, bool includeAllRows)
        {
            session.OverrideTableName<GroupTreeEditModel>("dbo.Tree_GroupTreeEditModel({0}, {1}, {2})", groupTypeId, addingToId, includeAllRows);
        }
    }
}
