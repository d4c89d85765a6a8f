using System.Linq;
using GalveTix.Database.Xpo;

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
    }
}
