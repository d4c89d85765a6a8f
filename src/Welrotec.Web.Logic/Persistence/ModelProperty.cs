using Welrotec.Web.Core;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using GalveTix.EnumerationEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using System.Xml.Serialization;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// An object that represents a property of a view model
    /// </summary>
    public class ModelProperty : IEquatable<ModelProperty>
    {
        /// <summary>
        /// Gets the type of the model.
        /// </summary>
        /// <value>The type of the model.</value>
        public Type ModelType { get; private set; }

        /// <summary>
        /// Gets the name of the model property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Gets the display name of the model property.
        /// </summary>
        /// <value>The display name of the property.</value>
        public string DisplayName { get; private set; }

        /// <summary>
        /// get the sequence.
        /// </summary>
        /// <value>The sequence number.</value>
        public int SequenceNumber { get; set; }

        /// <summary>
        /// Gets the data source.
        /// </summary>        
        public List<KeyValuePair<string, string>> DataSource { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>        
        public int Width { get; set; }

        /// <summary>
        /// Gets the atrributes.
        /// </summary>        
        public IEnumerable<Attribute> Atrributes { get { return m_AttrList.Concat(new Attribute[] { new FieldOrderAttribute(SequenceNumber) }); } }

        /// <summary>
        /// Extra attributes built from a UIItem. Atrributes appends a FieldOrderAttribute from
        /// SequenceNumber on every read, so a later change to SequenceNumber is reflected without
        /// touching this list.
        /// </summary>
        private List<Attribute> m_AttrList = new List<Attribute>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        public ModelProperty(ModelMetadata metadata)
        {
            ModelType = metadata.ModelType;
            PropertyName = metadata.PropertyName;
            // Falls back to the property name when the display name is null, empty or whitespace.
            DisplayName = !string.IsNullOrWhiteSpace(metadata.DisplayName) ? metadata.DisplayName : metadata.PropertyName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ModelProperty(UIItem item)
        {
            Ensure.ArgumentNotNull("UIItem", item);

            // PropertyName, DisplayName, SequenceNumber and ModelType all come from the item.
            // ModelType stays null for a field type the switch does not list.
            SetTypeAndAttributes(item);
        }

        /// <summary>
        /// Leaves ModelType null. Equals then matches an argument built this way on PropertyName
        /// alone.
        /// </summary>
        internal ModelProperty(string propertyName, string displayName)
        {
            Ensure.ArgumentNotNull("propertyName", propertyName);
            Ensure.ArgumentNotNull("displayName", displayName);

            PropertyName = propertyName;
            DisplayName = displayName;
        }

        private void SetTypeAndAttributes(UIItem item)
        {
            Type modelType = null;
            PropertyName = item.ItemResourceName;
            DisplayName = item.ItemName;
            SequenceNumber = item.SequenceNumber;            

            // Every UIItem property carries its width and position, whatever its field type.
            m_AttrList.Add(new WideFieldAttribute { Width = item.Width, Position = item.Position });

            // check if readonly
            if (item.ReadOnly)
            {
                m_AttrList.Add(new ReadOnlyAttribute(true));
            }

            // check if required
            if (!item.ReadOnly && item.Required)
            {
                // Required is only added for fields that are not read-only, so an item flagged
                // both ReadOnly and Required gets only the ReadOnlyAttribute.
                m_AttrList.Add(new RequiredAttribute());
            }

            // The numeric field type ID is cast straight to the enumeration. An ID with no case
            // here leaves modelType null.
            switch ((UIFieldTypeEnumeration)item.UIFieldTypeID)
            {
                case UIFieldTypeEnumeration.ReservedTab:
                    modelType = typeof(LayoutTab);
                    m_AttrList.Add(new IconAttribute(Icons.Tab));
                    break;
                case UIFieldTypeEnumeration.ReservedSection:
                    modelType = typeof(LayoutSection);
                    break;
                case UIFieldTypeEnumeration.CtrDecimal:
                    modelType = typeof(int?);
                    break;
                case UIFieldTypeEnumeration.CtrDropDown:
                    modelType = typeof (StringWithKey<string>);

                    // The item's data source is expected to hold a serialized
                    // List<CustomPropertyDropDownItem> whose Key and Value are XML attributes. Any
                    // failure leaves an empty DataSource instead of failing the whole property.
                    // That covers a null string, malformed XML, or a result that is not that list
                    // type.
                    try
                    {                        
                        var serializer = new XmlSerializer(typeof(List<CustomPropertyDropDownItem>));

                        using (var reader = new StringReader(item.DataSource))
                        {
                            var itemList = serializer.Deserialize(reader) as List<CustomPropertyDropDownItem>;

                            // Entries keep their XML order, and duplicate keys stay as separate
                            // entries.
                            DataSource = itemList.Select(i => new KeyValuePair<string, string>(i.Key, i.Value)).ToList();
                        }
                    }
                    catch
                    {
                        DataSource = new List<KeyValuePair<string, string>>();
                    }
                    break;
                case UIFieldTypeEnumeration.Text:
                    modelType = typeof(string);
                    // item.StringLength becomes the maximum length for validation.
                    m_AttrList.Add(new StringLengthAttribute(item.StringLength));
                    break;
                case UIFieldTypeEnumeration.TextArea:
                    modelType = typeof(string);
                    m_AttrList.Add(new DataTypeAttribute(DataType.MultilineText));
                    m_AttrList.Add(new StringLengthAttribute(item.StringLength));
                    break;
                case UIFieldTypeEnumeration.Date:                
                    modelType = typeof(DateTime?);
                    break;
                case UIFieldTypeEnumeration.DateTime:                
                    modelType = typeof(DateTime?);
                    break;                
                case UIFieldTypeEnumeration.CtrBool:
                    modelType = typeof(bool);
                    break;
            }

            // Null here when the field type ID matched no case.
            ModelType = modelType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="ModelProperty" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ModelProperty" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="ModelProperty" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ModelProperty other)
        {
            // The ModelType check is skipped only when the argument's ModelType is null, so call
            // order matters. A typed property equals an untyped one of the same name only when the
            // untyped one is the argument.
            if (other == null)
            {
                return false;
            }

            // The model type needs to be the same (unless the model type is null in which it was not defined in the xml thus don't worry about)
            return (other.ModelType == null || this.ModelType == other.ModelType) && this.PropertyName == other.PropertyName;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>

        public override bool Equals(object obj)
        {

            if (obj == null)
            {

                return false;
            }

            var modelProperty = obj as ModelProperty;

            if (modelProperty == null)
            {

                return false;
            }

            return Equals(modelProperty);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="property1">The property1.</param>
        /// <param name="property2">The property2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(ModelProperty property1, ModelProperty property2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(property1, property2))
            {

                return true;
            }
            // If one is null, but not both, return false
            if (((object)property1 == null) || ((object)property2 == null))
            {

                return false;
            }

            // Delegates to Equals, so a null ModelType is ignored only on the right-hand operand.
            return property1.Equals(property2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="property1">The property1.</param>
        /// <param name="property2">The property2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(ModelProperty property1, ModelProperty property2)
        {
            return !(property1 == property2);
        }
    }
}
