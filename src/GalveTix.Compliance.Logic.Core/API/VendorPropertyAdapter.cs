/*
 * Holds a vendor's fields as plain settable values, registered under the Publisher adapter type.
 * It also keeps the pending custom property values that a save writes, and two lists given at
 * construction that answer custom property lookups. Unlike the user and application adapters, its
 * property map shows each definition's display name where one is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a vendor.
    /// </summary>
    public class VendorPropertyAdapter : PropertyAdapter
    {
        private readonly IList<VendorProperty> m_CustomProperties;
        private readonly IList<VendorPropertyValue> m_CustomPropertyValues;

        /// <summary>
        /// Both lists must be non-null, because the lookup methods enumerate them.
        /// </summary>
        public VendorPropertyAdapter(IList<VendorProperty> customProperties, IList<VendorPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.Publisher)
        {
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            VendorPropertyValueCollection = new VendorPropertyValueCollection();
        }

        public int VendorID { get; set; }

        public string VendorName { get; set; }

        public string BusinessPhoneNumber { get; set; }

        public string FaxPhoneNumber { get; set; }

        public string Email { get; set; }

        public string Website { get; set; }

        public string AddressStreet { get; set; }

        public string AddressCity { get; set; }

        public string AddressState { get; set; }

        public string AddressCountry { get; set; }

        public string AddressZIP { get; set; }

        public string CreationUser { get; set; }

        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public VendorPropertyValueCollection VendorPropertyValueCollection { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            // Keys are PropertyName and values are DisplayName, falling back to PropertyName when
            // DisplayName is null; for example, a definition with a null DisplayName maps its name
            // to itself. With no definitions the result is null, and duplicate names make
            // ToDictionary throw.
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.DisplayName ?? p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // Matches the definition by exact name, then the value by VendorPropertyID; if either
            // is not found the result is null.
            VendorProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            VendorPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.VendorPropertyID == property.VendorPropertyID);
            return value == null ? null : value.PropertyValue;
        }
    }
}
