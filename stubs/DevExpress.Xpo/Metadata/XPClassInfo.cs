// Replacement for DevExpress XPO (not served by any registry here): the metadata of a persistent class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpo.Metadata
{
    public class XPClassInfo
    {
        private List<XPMemberInfo> m_Members;

        public XPClassInfo(Type classType)
        {
            ClassType = classType;
        }

        public Type ClassType { get; private set; }

        /// <summary>
        /// The table or view that the class maps to: its <see cref="PersistentAttribute"/>, else its name.
        /// </summary>
        public string TableName
        {
            get
            {
                var persistent = (PersistentAttribute)FindAttributeInfo(typeof(PersistentAttribute));
                return persistent != null && persistent.MapTo != null ? persistent.MapTo : ClassType.Name;
            }
        }

        /// <summary>
        /// The members of the class: its public properties. The session keeps one class info for each class, so the
        /// attributes that are added to a member or taken from it stay with it.
        /// </summary>
        public IEnumerable<XPMemberInfo> Members
        {
            get
            {
                if (m_Members == null)
                {
                    m_Members = ClassType.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => new XPMemberInfo(this, p)).ToList();
                }
                return m_Members;
            }
        }

        /// <summary>
        /// The members kept in columns.
        /// </summary>
        public ICollection PersistentProperties
        {
            get { return Members.Where(m => m.IsPersistent).ToList(); }
        }

        /// <summary>
        /// The key member, or null where the class has none.
        /// </summary>
        public XPMemberInfo KeyProperty
        {
            get { return Members.FirstOrDefault(m => m.IsKey); }
        }

        /// <summary>
        /// The member of the name, or null.
        /// </summary>
        public XPMemberInfo FindMember(string name)
        {
            return Members.FirstOrDefault(m => m.Name == name);
        }

        /// <summary>
        /// The class's attribute of the type, or null.
        /// </summary>
        public Attribute FindAttributeInfo(Type attributeType)
        {
            return ClassType.GetCustomAttributes(attributeType, true).Cast<Attribute>().FirstOrDefault();
        }
    }
}
