/*
 * Reads the country rows through the session handed to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The countries.
    /// </summary>
    public class CountryTable : TableBase<Country>
    {
        public CountryTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Loads all countries into a list, sorted by name before ToList runs.
        /// </summary>
        public System.Collections.Generic.List<Country> GetAllOrderedByName()
        {
            return Session.Query<Country>().OrderBy(c => c.Name).ToList();
        }
    }
}
