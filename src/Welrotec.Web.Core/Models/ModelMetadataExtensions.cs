using System;
using System.Web.Mvc;

namespace Welrotec.Web.Core.Models
{
    public static class ModelMetadataExtensions
    {
        private const string c_ViewDataKey = "Model_ViewData";

        /// <summary>
        /// The property's type, or the underlying type of a nullable type.
        /// </summary>
        public static Type UnderlyingModelType(this ModelMetadata metadata)
        {
            return Conversion.GetPrimitiveType(metadata.ModelType);
        }

        /// <summary>
        /// Whether the property is internal to the model: not shown for edit.
        /// </summary>
        public static bool IsInternal(this ModelMetadata metadata)
        {
            return !metadata.ShowForEdit;
        }

        /// <summary>
        /// The model that holds the property: the model of the view data that the view hands on with
        /// the metadata, or null where it hands on none.
        /// </summary>
        public static object GetParentModel(this ModelMetadata metadata)
        {
            object viewData;
            metadata.AdditionalValues.TryGetValue(c_ViewDataKey, out viewData);
            var dictionary = viewData as ViewDataDictionary;
            return dictionary == null ? null : dictionary.Model;
        }

        /// <summary>
        /// The model that holds the property, where it is of the type; null otherwise.
        /// </summary>
        public static T GetParentModel<T>(this ModelMetadata metadata) where T : class
        {
            return GetParentModel(metadata) as T;
        }
    }
}
