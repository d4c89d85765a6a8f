using System;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for a kind of object that has no subtypes.
    /// </summary>
    public abstract class CustomPropertyWithoutSubtypes : DatabaseObject, ICustomProperty
    {
        private readonly string m_ObjectKind;

        /// <param name="objectKind">The objects that have the property, such as "vendors".</param>
        protected CustomPropertyWithoutSubtypes(string objectKind)
        {
            m_ObjectKind = objectKind;
        }

        public string PropertyName { get; set; }

        /// <summary>
        /// The key of the property's row.
        /// </summary>
        protected abstract int PropertyID { get; }

        int ICustomProperty.ID
        {
            get { return PropertyID; }
        }

        string ICustomProperty.Name
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }

        int ICustomProperty.ObjectTypeID
        {
            get { return 0; }
            set
            {
                if (value != 0)
                {
                    throw new NotSupportedException("The custom properties of " + m_ObjectKind + " have no subtypes.");
                }
            }
        }
    }
}
