/*
 * Gives access to the network's sites through TableBase, and adds a lookup of one site by its key.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The sites of the network.
    /// </summary>
    public class SiteTable : TableBase<Site>
    {
        public SiteTable(XpoSession session)
            : base(session)
        {
        }

        public Site GetByID(int id)
        {
            // Looks the site up by its primary key SiteID through the session rather than through
            // a query.
            return Session.GetObjectByKey<Site>(id);
        }
    }
}
