/*
 * Presents a sequence of objects as a forward-only IDataReader with a single result set, whose
 * columns are members of an XPO class. The constructor fixes the columns once. Read then advances
 * the enumerator and holds the current object. Every value getter reads the column's member from
 * that object and turns null into DBNull. Where a member has a mapping field, GetName and
 * GetOrdinal use that name, so the columns carry the database's column names rather than the
 * property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo.Metadata;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// Reads objects as the rows of a data reader: each column a member of their class.
    /// </summary>
    public class ObjectDataReader : IDataReader
    {
        /// <summary>
        /// The enumerator is taken once, so the reader cannot be rewound or read twice.
        /// </summary>
        private readonly IEnumerator m_Rows;
        private readonly List<XPMemberInfo> m_Columns;
        /// <summary>
        /// Null before the first Read and after Read returns false.
        /// </summary>
        private object m_Current;
        private bool m_Closed;

        /// <summary>
        /// A reader of the objects, whose columns are the persistent members of the class (those of the names given,
        /// where names are given).
        /// </summary>
        /// <param name="rows">The objects.</param>
        /// <param name="classInfo">The class of the objects.</param>
        /// <param name="columnNames">The members to read, or null for all persistent members.</param>
        public ObjectDataReader(IEnumerable rows, XPClassInfo classInfo, IEnumerable<string> columnNames = null)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }
            if (classInfo == null)
            {
                throw new ArgumentNullException("classInfo");
            }
            m_Rows = rows.GetEnumerator();
            // Given names are matched case-sensitively against member names, and duplicate names
            // collapse into one entry.
            var names = columnNames == null ? null : new HashSet<string>(columnNames);
            // Column order follows the order of classInfo.Members, not the order of columnNames.
            // With names given, a readable member is taken even if it is not persistent.
            m_Columns = classInfo.Members
                .Where(m => names != null ? names.Contains(m.Name) && m.Property.CanRead : m.IsPersistent)
                .ToList();
        }

        public int FieldCount
        {
            get { return m_Columns.Count; }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public int Depth
        {
            get { return 0; }
        }

        public bool IsClosed
        {
            get { return m_Closed; }
        }

        public int RecordsAffected
        {
            // Nothing is inserted, updated or deleted, so the reader reports -1.
            get { return -1; }
        }

        public bool Read()
        {
            // After Close, Read returns false even if rows remain, and it clears the current
            // object.
            if (m_Closed || !m_Rows.MoveNext())
            {
                m_Current = null;
                return false;
            }
            m_Current = m_Rows.Current;
            return true;
        }

        public bool NextResult()
        {
            return false;
        }

        public void Close()
        {
            m_Closed = true;
        }

        public void Dispose()
        {
            Close();
        }

        public string GetName(int i)
        {
            // The mapped database column name wins over the property name.
            return m_Columns[i].MappingField ?? m_Columns[i].Name;
        }

        public int GetOrdinal(string name)
        {
            // The match is case-insensitive on the same name that GetName returns, and the first
            // match wins.
            int index = m_Columns.FindIndex(c => string.Equals(c.MappingField ?? c.Name, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return index;
        }

        public Type GetFieldType(int i)
        {
            Type type = m_Columns[i].MemberType;
            // A Nullable<int> member reports int; nulls show up through DBNull and AllowDBNull
            // instead.
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public string GetDataTypeName(int i)
        {
            return GetFieldType(i).Name;
        }

        public object GetValue(int i)
        {
            object value = m_Columns[i].GetValue(m_Current);
            // Turns null into DBNull.Value, so IsDBNull and consumers see a database-style null.
            return value ?? DBNull.Value;
        }

        public int GetValues(object[] values)
        {
            // Copies no more than both sizes allow; for example, an array of 3 with 5 fields gets
            // 3 values and returns 3.
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public bool IsDBNull(int i)
        {
            return GetValue(i) == DBNull.Value;
        }

        /// <summary>
        /// The columns' schema: for each column its name, ordinal, type, whether it allows nulls and its size (the
        /// length of the longest text read so far is not known ahead, so a text column's size is -1, unlimited).
        /// </summary>
        public DataTable GetSchemaTable()
        {
            var schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            for (int i = 0; i < FieldCount; i++)
            {
                Type type = m_Columns[i].MemberType;
                // Reference types and Nullable<T> allow null, while a plain value type such as int
                // does not.
                bool nullable = !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
                // Every column gets size -1, whatever its type.
                schema.Rows.Add(GetName(i), i, -1, GetFieldType(i), nullable);
            }
            return schema;
        }

        /// <summary>
        /// Each typed getter unboxes with a direct cast and does no conversion: GetInt64 on an int
        /// column, or any getter on DBNull, throws InvalidCastException.
        /// </summary>
        public bool GetBoolean(int i) { return (bool)GetValue(i); }
        public byte GetByte(int i) { return (byte)GetValue(i); }
        public char GetChar(int i) { return (char)GetValue(i); }
        public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public decimal GetDecimal(int i) { return (decimal)GetValue(i); }
        public double GetDouble(int i) { return (double)GetValue(i); }
        public float GetFloat(int i) { return (float)GetValue(i); }
        public Guid GetGuid(int i) { return (Guid)GetValue(i); }
        public short GetInt16(int i) { return (short)GetValue(i); }
        public int GetInt32(int i) { return (int)GetValue(i); }
        public long GetInt64(int i) { return (long)GetValue(i); }
        public string GetString(int i) { return (string)GetValue(i); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            var bytes = (byte[])GetValue(i);
            // Copies what is left after the offset, capped at length; for example, length 10 on 6
            // bytes at offset 2 copies 4.
            int count = (int)Math.Min(length, bytes.Length - fieldOffset);
            Array.Copy(bytes, fieldOffset, buffer, bufferoffset, count);
            return count;
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            // Converts the whole string on each call before copying the requested slice.
            var chars = GetString(i).ToCharArray();
            int count = (int)Math.Min(length, chars.Length - fieldoffset);
            Array.Copy(chars, fieldoffset, buffer, bufferoffset, count);
            return count;
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException("GetData");
        }
    }
}
