using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of one object, as the core logic loads and saves them, with its custom properties.
    /// </summary>
    public abstract class PropertyAdapter
    {
        protected PropertyAdapter(PropertyAdapterEnum.AdapterTypes adapterType)
        {
            GetPropertyAdapterEnum = adapterType;
        }

        /// <summary>
        /// The kind of object.
        /// </summary>
        public PropertyAdapterEnum.AdapterTypes GetPropertyAdapterEnum { get; private set; }

        /// <summary>
        /// The object's subtype, where its kind has subtypes.
        /// </summary>
        public int? SubTypeID { get; set; }

        /// <summary>
        /// The display names of the custom properties of the object's kind, by property name, or null where it has none.
        /// </summary>
        public abstract IDictionary<string, string> GetCustomProperties();

        /// <summary>
        /// The value of a custom property, or null where the object has none.
        /// </summary>
        public abstract object GetPropertyValue(string propertyName);
    }
}
