namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A model that an edit page loads, changes and saves.
    /// </summary>
    public interface IEditModel
    {
        /// <summary>
        /// The value of a property, or of a custom property, by name.
        /// </summary>
        object GetPropertyValue(string propertyName);

        /// <summary>
        /// Whether the edit changed the value of the property or custom property.
        /// </summary>
        bool HasPropertyChanged(string propertyName);
    }
}
