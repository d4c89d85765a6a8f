using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// An edit model with custom properties. It remembers the values it was loaded with, so that the
    /// properties that the edit changed are known.
    /// </summary>
    public abstract class EditModelBase : IEditModel, ICustomProperties
    {
        /// <summary>
        /// The flag that tells a model for several objects from one for a single object: it is set by the model,
        /// not loaded from the objects, so consolidating and merging the models leave it alone.
        /// </summary>
        internal const string c_MultiEditFlag = "IsMultiEdit";

        private readonly Dictionary<string, object> m_CustomProperties = new Dictionary<string, object>();
        private readonly Dictionary<string, Type> m_CustomPropertyTypes = new Dictionary<string, Type>();
        private readonly Dictionary<string, string> m_CustomPropertyDisplayNames = new Dictionary<string, string>();
        private Dictionary<string, object> m_OriginalValues;
        private readonly HashSet<string> m_MultiValuedProperties = new HashSet<string>();

        /// <summary>
        /// Adds a custom property with the value it was loaded with, taken in the property's type.
        /// </summary>
        public void AddCustomProperty(string displayName, string propertyName, Type propertyType, object value, IEnumerable<Attribute> attributes = null)
        {
            m_CustomProperties[propertyName] = propertyType != null && propertyType.IsPrimitiveType() ? value.ConvertTo(propertyType) : value;
            m_CustomPropertyTypes[propertyName] = propertyType;
            m_CustomPropertyDisplayNames[propertyName] = displayName;
        }

        /// <summary>
        /// Sets the value of a custom property as the edit page posts it: taken in the property's type, and for a
        /// drop-down, as the key of one of its items. A value that the property's type can't take is refused.
        /// </summary>
        /// <exception cref="ValidationException">The value is not valid for the property; the message says so.</exception>
        public void SetCustomPropertyValue(string propertyName, object value)
        {
            Ensure.ArgumentNotNull("propertyName", propertyName);

            Type type;
            if (!m_CustomPropertyTypes.TryGetValue(propertyName, out type))
            {
                throw new ArgumentException("The model has no custom property " + propertyName + ".", "propertyName");
            }
            string text = value as string;
            var dropDown = m_CustomProperties[propertyName] as StringWithKey<string>;
            if (type == typeof(StringWithKey<string>) && dropDown != null)
            {
                if (!String.IsNullOrEmpty(text) && !dropDown.ValueRange.Any(i => i.Key == text))
                {
                    throw NotValid(propertyName, value);
                }
                m_CustomProperties[propertyName] = new StringWithKey<string>(text ?? String.Empty, dropDown.ValueRange);
                return;
            }
            if (type == null || type == typeof(LayoutTab) || type == typeof(LayoutSection))
            {
                throw NotValid(propertyName, value);
            }
            try
            {
                m_CustomProperties[propertyName] = Conversion.ConvertTo(value, type);
            }
            catch (Exception)
            {
                throw NotValid(propertyName, value);
            }
        }

        private ValidationException NotValid(string propertyName, object value)
        {
            return new ValidationException(String.Format("The value '{0}' is not valid for {1}.", value, m_CustomPropertyDisplayNames[propertyName] ?? propertyName));
        }

        public IDictionary<string, object> GetCustomProperties()
        {
            return m_CustomProperties;
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (m_CustomProperties.TryGetValue(propertyName, out value))
            {
                return value;
            }
            var property = GetType().GetProperty(propertyName);
            return property == null ? null : property.GetValue(this);
        }

        /// <summary>
        /// Whether the value differs from the one the model was loaded with (any value, where the model was not loaded).
        /// </summary>
        public bool HasPropertyChanged(string propertyName)
        {
            object original;
            return !TryGetOriginalValue(propertyName, out original) || !Equals(TrackedValue(original), TrackedValue(GetPropertyValue(propertyName)));
        }

        /// <summary>
        /// Whether the value of the property that the expression reads differs from the one the model was loaded with.
        /// </summary>
        public bool HasPropertyChanged<T>(Expression<Func<T>> property)
        {
            return HasPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Whether the property had different values in the objects that the model edits together.
        /// </summary>
        public bool IsPropertyMultiValued(string propertyName)
        {
            return m_MultiValuedProperties.Contains(propertyName);
        }

        /// <summary>
        /// Records that the property had different values in the objects that the model edits together.
        /// </summary>
        public void SetPropertyMultiValued(string propertyName)
        {
            m_MultiValuedProperties.Add(propertyName);
        }

        /// <summary>
        /// Whether a property that showed no single value (the objects edited together differed in it) was given one.
        /// </summary>
        public bool HasMultiValuedPropertyChanged(string propertyName)
        {
            object original;
            return TryGetOriginalValue(propertyName, out original) && original == null && GetPropertyValue(propertyName) != null;
        }

        /// <summary>
        /// Takes the current values as the ones the model was loaded with.
        /// </summary>
        public void AcceptChanges()
        {
            m_OriginalValues = GetType().GetProperties().Where(IsTracked).ToDictionary(p => p.Name, p => TrackedValue(p.GetValue(this)));
            foreach (var customProperty in m_CustomProperties)
            {
                m_OriginalValues[customProperty.Key] = customProperty.Value;
            }
        }

        /// <summary>
        /// Whether the changes of the property are tracked: a primitive one, or a drop-down (<see cref="StringWithKey{T}"/>).
        /// </summary>
        public static bool IsTracked(PropertyInfo property)
        {
            Type type = property.PropertyType;
            return property.CanRead && property.GetIndexParameters().Length == 0
                && (Conversion.IsPrimitiveType(type) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(StringWithKey<>));
        }

        /// <summary>
        /// The value by which a property's changes are tracked: a drop-down's by its key, as text.
        /// </summary>
        public static object TrackedValue(object value)
        {
            return value is StringWithKey ? value.ToString() : value;
        }

        /// <summary>
        /// The value that the property had when the model was loaded.
        /// </summary>
        public bool TryGetOriginalValue(string propertyName, out object value)
        {
            value = null;
            return m_OriginalValues != null && m_OriginalValues.TryGetValue(propertyName, out value);
        }
    }
}
