// Part of the stand-in for the message queue (Welrotec.MessageQueue): reads a message back from the raw
// form that the batch process engine keeps with each execution.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;

namespace Welrotec.MessageQueue.Common
{
    /// <summary>
    /// Reads messages from their raw form: an XML element whose child elements are the message's fields by
    /// name. A field that the message type has as a property sets the property; any other is set through
    /// the type's string indexer, where it has one.
    /// </summary>
    public class MessageSerializer<T> where T : new()
    {
        public T Deserialize(string rawMessage)
        {
            var message = new T();
            PropertyInfo indexer = typeof(T).GetProperty("Item", typeof(string), new[] { typeof(string) });
            foreach (XElement field in XElement.Parse(rawMessage).Elements())
            {
                PropertyInfo property = typeof(T).GetProperty(field.Name.LocalName);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(message, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(field.Value));
                }
                else if (indexer != null)
                {
                    indexer.SetValue(message, field.Value, new object[] { field.Name.LocalName });
                }
            }
            return message;
        }
    }
}
