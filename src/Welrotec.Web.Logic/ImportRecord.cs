/*
 * One imported row: a name plus its field name/value pairs. Both are required to be non-null. The
 * properties collection cannot be replaced after construction, but its contents can be changed.
 */
using GalveTix.Compliance.Logic.Core.API;
using System;


namespace Welrotec.Web.Logic
{
    public class ImportRecord
    {
        private string m_Name;
        private NameValueCollection m_Properties;
        public ImportRecord()
        {
            m_Name = string.Empty; m_Properties = new NameValueCollection();
        }
        public ImportRecord(string p_Name, NameValueCollection p_Properties)
        {
            if (p_Name == null) { throw new ArgumentNullException("p_Name"); }
            if ((object)p_Properties == null) { throw new ArgumentNullException("p_Properties"); }
            m_Name = p_Name; m_Properties = p_Properties;
        }

        /// <summary>
        /// Setting the name to null is refused, just as it is in the constructor.
        /// </summary>
        public string Name { get { return m_Name; } set { if (value == null) { throw new ArgumentNullException("value"); } m_Name = value; } }
        public NameValueCollection Properties { get { return m_Properties; } }
    }
}
