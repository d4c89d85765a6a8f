// Replacement for Kent.Boogaart.KBCsv (not served by any registry here): reads CSV files, a header
// record and data records, with quoted values that may hold separators, quotes ("") and line breaks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Kent.Boogaart.KBCsv
{
    public class CsvReader : IDisposable
    {
        private readonly TextReader m_Reader;

        public CsvReader(string path)
            : this(new StreamReader(path, true))
        {
        }

        public CsvReader(Stream stream)
            : this(new StreamReader(stream, true))
        {
        }

        public CsvReader(TextReader reader)
        {
            m_Reader = reader;
        }

        /// <summary>
        /// Whether a record follows.
        /// </summary>
        public bool HasMoreRecords
        {
            get { return m_Reader.Peek() >= 0; }
        }

        public HeaderRecord ReadHeaderRecord()
        {
            string[] values = ReadValues();
            return values == null ? null : new HeaderRecord(values);
        }

        public DataRecord ReadDataRecord()
        {
            string[] values = ReadValues();
            return values == null ? null : new DataRecord(values);
        }

        /// <summary>
        /// Reads past the next record; false where there was none.
        /// </summary>
        public bool SkipRecord()
        {
            return ReadValues() != null;
        }

        public void Dispose()
        {
            m_Reader.Dispose();
        }

        /// <summary>
        /// This stub always splits on a comma and quotes with a double quote, unlike KBCsv, whose
        /// ValueSeparator and ValueDelimiter properties can change them; for example, a,"b,""c"""
        /// gives two values here: a and b,"c".
        /// </summary>
        private string[] ReadValues()
        {
            if (!HasMoreRecords)
            {
                return null;
            }
            var values = new List<string>();
            var value = new StringBuilder();
            bool quoted = false;
            while (true)
            {
                int c = m_Reader.Read();
                if (quoted)
                {
                    if (c < 0)
                    {
                        break;
                    }
                    if (c == '"')
                    {
                        if (m_Reader.Peek() == '"')
                        {
                            value.Append((char)m_Reader.Read());
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        value.Append((char)c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    values.Add(value.ToString());
                    value.Clear();
                }
                else if (c < 0 || c == '\n' || c == '\r')
                {
                    if (c == '\r' && m_Reader.Peek() == '\n')
                    {
                        m_Reader.Read();
                    }
                    break;
                }
                else
                {
                    value.Append((char)c);
                }
            }
            values.Add(value.ToString());
            return values.ToArray();
        }
    }

    /// <summary>
    /// The values of one record of a CSV file.
    /// </summary>
    public class RecordBase
    {
        private readonly string[] m_Values;

        protected RecordBase(string[] values)
        {
            m_Values = values;
        }

        public int Count
        {
            get { return m_Values.Length; }
        }

        public string this[int index]
        {
            get { return m_Values[index]; }
        }

        /// <summary>
        /// The value at the index, or null where the record has fewer values.
        /// </summary>
        public string GetValueOrNull(int index)
        {
            return index < m_Values.Length ? m_Values[index] : null;
        }
    }

    public class HeaderRecord : RecordBase
    {
        public HeaderRecord(string[] values)
            : base(values)
        {
        }
    }

    public class DataRecord : RecordBase
    {
        public DataRecord(string[] values)
            : base(values)
        {
        }
    }
}
