using System.Xml.Serialization;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Used to serialize items in the CustomProperty DataSourceSqlXml field
    /// </summary>
    public class CustomPropertyDropDownItem
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        [XmlAttribute]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [XmlAttribute]
        public string Value { get; set; }
    }
}
