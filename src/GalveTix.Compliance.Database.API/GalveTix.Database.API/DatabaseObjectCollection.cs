using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Database.API
{
    /// <summary>
    /// The rows of a procedure's result set, each by its column names.
    /// </summary>
    public class DatabaseObjectCollection : List<IDictionary<string, object>>
    {
        public DatabaseObjectCollection(IEnumerable<IDictionary<string, object>> rows)
            : base(rows)
        {
        }

        /// <summary>
        /// The values of the field in each row that has it.
        /// </summary>
        public IList CollateField(string fieldName)
        {
            return this.Where(row => row.ContainsKey(fieldName)).Select(row => row[fieldName]).ToList();
        }
    }
}
