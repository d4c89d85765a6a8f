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

        /// <summary>
        /// The key of the filter that the property's drop-down lists the values of, such as a report column's name;
        /// null where the view gives none.
        /// </summary>
        public static string GetFilterKey(this ModelMetadata metadata)
        {
            object key;
            metadata.AdditionalValues.TryGetValue("FilterKey", out key);
            return key as string;
        }

        /// <summary>
        /// The most values that the property's filter drop-down lists; 0 where the view sets no limit.
        /// </summary>
        public static int GetFilterMaxValueCount(this ModelMetadata metadata)
        {
            object count;
            metadata.AdditionalValues.TryGetValue("FilterMaxValueCount", out count);
            return count == null ? 0 : Convert.ToInt32(count);
        }
    }
}
