using DevExpress.Xpo;
using GalveTix.Database.Xpo;

namespace Welrotec.Xpo
{
    /// <summary>
    /// Helpers for sessions of the compliance database.
    /// </summary>
    public static class XpoSessionHelper
    {
        /// <summary>
        /// Makes the session's next query of <typeparamref name="T"/> read the named view or table function.
        /// </summary>
        public static void OverrideTableName<T>(Session session, string tableName)
        {
            ((XpoSession)session).OverrideTableName<T>(tableName);
        }
    }
}
