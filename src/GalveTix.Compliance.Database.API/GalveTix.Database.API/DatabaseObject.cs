using System.Collections.Generic;
using System.Reflection;

namespace GalveTix.Database.API
{
    /// <summary>
    /// A row of the database: its values by column name, which are the properties of a persistent
    /// class, or the columns of a result set.
    /// </summary>
    public class DatabaseObject
    {
        /// <summary>
        /// What a save does with a row.
        /// </summary>
        /// <summary>
        /// What a save does with the row. The code names the states in several ways; the names of one state have its value.
        /// </summary>
        public enum ModifyStates
        {
            Unchanged,
            Added,
            Updated,
            Deleted,
            None = Unchanged,
            Unmodified = Unchanged,
            New = Added,
            Add = Added,
            Inserted = Added,
            Modified = Updated,
            Modify = Updated,
            Update = Updated,
            ModifiedNotProcessed = Updated,
            Delete = Deleted,
            Create = Added,
            Changed = Updated,
            Removed = Deleted
        }

        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public ModifyStates ModifyState { get; set; }

        /// <summary>
        /// Marks the row to be deleted by its next save.
        /// </summary>
        public void DeleteFromDB()
        {
            ModifyState = ModifyStates.Deleted;
        }

        /// <summary>
        /// Marks the row to be deleted by its next save, as <see cref="DeleteFromDB"/>.
        /// </summary>
        public void Delete()
        {
            DeleteFromDB();
        }

        public object this[string columnName]
        {
            get
            {
                PropertyInfo property = GetType().GetProperty(columnName);
                return property != null ? property.GetValue(this) : m_Values[columnName];
            }
            set
            {
                PropertyInfo property = GetType().GetProperty(columnName);
                if (property != null)
                {
                    property.SetValue(this, value);
                }
                else
                {
                    m_Values[columnName] = value;
                }
            }
        }
    }
}
