using System.Collections.Generic;

namespace GalveTix.Database.API
{
    /// <summary>
    /// One row of a result set, its values by column name.
    /// </summary>
    public class DatabaseObject
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public object this[string columnName]
        {
            get { return m_Values[columnName]; }
            set { m_Values[columnName] = value; }
        }
    }
}
