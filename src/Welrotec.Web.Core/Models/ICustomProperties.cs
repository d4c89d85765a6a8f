using System;
using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A model that carries the custom properties that the tenant defined for its object type.
    /// </summary>
    public interface ICustomProperties
    {
        /// <summary>
        /// Adds a custom property with its loaded value.
        /// </summary>
        void AddCustomProperty(string displayName, string propertyName, Type propertyType, object value, IEnumerable<Attribute> attributes = null);

        /// <summary>
        /// The values of the custom properties, by name.
        /// </summary>
        IDictionary<string, object> GetCustomProperties();
    }
}
