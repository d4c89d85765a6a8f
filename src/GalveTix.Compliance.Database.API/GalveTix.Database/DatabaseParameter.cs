using System.Data;

namespace GalveTix.Database
{
    /// <summary>
    /// A parameter of a stored procedure: its name, type and direction, and the value that it passes
    /// in or that the procedure sets.
    /// </summary>
    public class DatabaseParameter
    {
        public DatabaseParameter(string name, object value, DbType dbType, ParameterDirection direction)
        {
            Name = name;
            Value = value;
            DbType = dbType;
            Direction = direction;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public DbType DbType { get; private set; }

        public ParameterDirection Direction { get; private set; }

        /// <summary>
        /// The size of a text or binary parameter (0: the value's own).
        /// </summary>
        public int Size { get; set; }
    }
}
