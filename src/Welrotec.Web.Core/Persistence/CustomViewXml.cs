using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;
using DevExpress.Xpo;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// The schema of a custom view's (a snapshot's) class as XML, and classes made from that XML: a snapshot keeps its
    /// class's schema so that its rows can be read back by a class of the same name and members.
    /// </summary>
    public static class CustomViewXml
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>
        /// The schema of the class: its name, base class, and its members with their types and whether each is the key.
        /// </summary>
        /// <param name="modelType">The class.</param>
        /// <param name="includePersistentOnly">Whether only the members kept in columns are included.</param>
        public static XDocument GetXmlFromType(Type modelType, bool includePersistentOnly)
        {
            Ensure.ArgumentNotNull("modelType", modelType);
            Remember(modelType);

            var members = modelType.GetProperties()
                .Where(prop => prop.CanRead && prop.GetIndexParameters().Length == 0)
                .Where(prop => !includePersistentOnly || (prop.CanWrite && !prop.IsDefined(typeof(NonPersistentAttribute), true)))
                .Select(prop => new XElement("Member",
                    new XAttribute("Name", prop.Name),
                    new XAttribute("Type", prop.PropertyType.AssemblyQualifiedName),
                    new XAttribute("Key", prop.IsDefined(typeof(KeyAttribute), true)),
                    new XAttribute("AutoKey", prop.GetCustomAttributes(typeof(KeyAttribute), true).Cast<KeyAttribute>().Any(key => key.AutoGenerate)),
                    new XAttribute("Declared", prop.DeclaringType == modelType)));

            return new XDocument(new XElement("Type",
                new XAttribute("Name", modelType.Name),
                new XAttribute("BaseType", modelType.BaseType == null ? string.Empty : modelType.BaseType.AssemblyQualifiedName),
                members));
        }

        /// <summary>
        /// The class that the schema describes: the class of that name made in this process, or else a new class of the
        /// name with the schema's members, derived from the schema's base class.
        /// </summary>
        public static Type GetDynamicTypeFromXml(XDocument typeXml)
        {
            Ensure.ArgumentNotNull("typeXml", typeXml);
            string baseTypeName = (string)typeXml.Root.Attribute("BaseType");
            Type baseType = string.IsNullOrEmpty(baseTypeName) ? typeof(object) : Type.GetType(baseTypeName, true);
            return GetDynamicTypeFromXml(typeXml, baseType);
        }

        /// <summary>
        /// The class that the schema describes: the class of that name made in this process, or else a new class of the
        /// name derived from the base class, with the schema's members that the base class does not have.
        /// </summary>
        public static Type GetDynamicTypeFromXml(XDocument typeXml, Type baseType)
        {
            Ensure.ArgumentNotNull("typeXml", typeXml);
            Ensure.ArgumentNotNull("baseType", baseType);
            string name = (string)typeXml.Root.Attribute("Name");
            Ensure.ArgumentNotEmpty("Name", name);

            lock (s_Types)
            {
                Type known;
                if (s_Types.TryGetValue(name, out known))
                {
                    return known;
                }
            }

            TypeBuilder builder = global::DynamicTypeBuilder.CreateType(name, baseType);
            global::DynamicTypeBuilder.CreateAttribute(builder, typeof(PersistentAttribute));
            foreach (XElement member in typeXml.Root.Elements("Member"))
            {
                string memberName = (string)member.Attribute("Name");
                if (baseType.GetProperty(memberName) != null)
                {
                    continue;
                }
                PropertyBuilder property = global::DynamicTypeBuilder.CreateProperty(builder, memberName, Type.GetType((string)member.Attribute("Type"), true));
                if ((bool)member.Attribute("Key"))
                {
                    property.CreateAttribute(typeof(KeyAttribute), new object[] { (bool)member.Attribute("AutoKey") });
                }
            }
            Type type = builder.CreateType();
            Remember(type);
            return type;
        }

        private static void Remember(Type type)
        {
            if (type.Assembly.IsDynamic)
            {
                lock (s_Types)
                {
                    s_Types[type.Name] = type;
                }
            }
        }
    }
}
