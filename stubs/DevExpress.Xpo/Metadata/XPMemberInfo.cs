// Replacement for DevExpress XPO (not served by any registry here): the metadata of a member of a
// persistent class, with the attributes that the session's dictionary keeps for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo.Metadata
{
    public class XPMemberInfo
    {
        private readonly List<Attribute> m_Attributes;

        public XPMemberInfo(XPClassInfo owner, PropertyInfo property)
        {
            Owner = owner;
            Property = property;
            m_Attributes = property.GetCustomAttributes(true).OfType<Attribute>().ToList();
        }

        public XPClassInfo Owner { get; private set; }

        /// <summary>
        /// The property of the class that the member is.
        /// </summary>
        public PropertyInfo Property { get; private set; }

        public string Name
        {
            get { return Property.Name; }
        }

        public Type MemberType
        {
            get { return Property.PropertyType; }
        }

        /// <summary>
        /// The column that the member maps to: the one that its <see cref="PersistentAttribute"/> names, else its name;
        /// null where the member is not persistent.
        /// </summary>
        public string MappingField
        {
            get
            {
                if (!IsPersistent)
                {
                    return null;
                }
                var persistent = (PersistentAttribute)FindAttributeInfo(typeof(PersistentAttribute));
                return persistent != null && persistent.MapTo != null ? persistent.MapTo : Name;
            }
        }

        /// <summary>
        /// Whether the member is kept in a column: a read-write property not marked <see cref="NonPersistentAttribute"/>.
        /// </summary>
        public bool IsPersistent
        {
            get { return Property.CanRead && Property.CanWrite && Property.GetIndexParameters().Length == 0 && FindAttributeInfo(typeof(NonPersistentAttribute)) == null; }
        }

        public bool IsKey
        {
            get { return FindAttributeInfo(typeof(KeyAttribute)) != null; }
        }

        /// <summary>
        /// The member's attribute of the type, or null.
        /// </summary>
        public Attribute FindAttributeInfo(Type attributeType)
        {
            return m_Attributes.FirstOrDefault(attributeType.IsInstanceOfType);
        }

        public void AddAttribute(Attribute attribute)
        {
            m_Attributes.Add(attribute);
        }

        public void RemoveAttribute(Type attributeType)
        {
            m_Attributes.RemoveAll(attributeType.IsInstanceOfType);
        }

        public object GetValue(object obj)
        {
            return Property.GetValue(obj);
        }

        public void SetValue(object obj, object value)
        {
            Property.SetValue(obj, value);
        }
    }
}
