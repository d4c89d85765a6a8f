using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace GalveTix.Compliance.Common
{
    /// <summary>
    /// Reads and writes the XML definitions that the database keeps encoded: licence definitions, SKU definitions and
    /// maintenance definitions. A definition's root holds its definitions as elements; the first one is the primary
    /// definition, whose attributes give its values.
    /// </summary>
    public static class XmlDefinitionHelper
    {
        /// <summary>
        /// The encoded form of the XML text (UTF-8 in Base64).
        /// </summary>
        public static string Encrypt(string xml)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml ?? String.Empty));
        }

        /// <summary>
        /// The XML text of the encoded form.
        /// </summary>
        public static string Decrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encrypted ?? String.Empty));
        }

        /// <summary>
        /// The XML document that the encoded definition holds.
        /// </summary>
        public static XmlDocument CreateFromEncrypted(string encrypted)
        {
            var document = new XmlDocument();
            document.LoadXml(Decrypt(encrypted));
            return document;
        }

        /// <summary>
        /// The values of the primary definition of the encoded definition, each attribute set on the detail's property
        /// of its name (case ignored); an empty detail where there is no definition.
        /// </summary>
        public static T PrimaryDefinitionToDetail<T>(string encrypted) where T : new()
        {
            var detail = new T();
            if (String.IsNullOrEmpty(encrypted))
            {
                return detail;
            }
            XmlNode primary = CreateFromEncrypted(encrypted).DocumentElement.FirstChild;
            if (primary == null || primary.Attributes == null)
            {
                return detail;
            }
            foreach (XmlAttribute attribute in primary.Attributes)
            {
                PropertyInfo property = typeof(T).GetProperties()
                    .FirstOrDefault(p => String.Equals(p.Name, attribute.Name, StringComparison.OrdinalIgnoreCase) && p.PropertyType == typeof(string) && p.CanWrite);
                if (property != null)
                {
                    property.SetValue(detail, attribute.Value);
                }
            }
            return detail;
        }
    }
}
