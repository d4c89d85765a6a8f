// Replacement for DevExpress XPO (not served by any registry here): the metadata of a persistent class.
using System;
using System.Linq;

namespace DevExpress.Xpo.Metadata
{
    public class XPClassInfo
    {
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
        /// The class's attribute of the type, or null.
        /// </summary>
        public Attribute FindAttributeInfo(Type attributeType)
        {
            return ClassType.GetCustomAttributes(attributeType, true).Cast<Attribute>().FirstOrDefault();
        }
    }
}
