/*
 * Queries the cookie rows through the session handed to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The cookies that the web application sets.
    /// </summary>
    public class CookieTable : TableBase<Cookie, CookieCollection>
    {
        public CookieTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Every cookie of the type, matched on CookieTypeID alone.
        /// </summary>
        public CookieCollection GetAllByTypeID(int cookieTypeID)
        {
            return Collect(Session.Query<Cookie>().Where(c => c.CookieTypeID == cookieTypeID));
        }
    }
}
