using System;
using System.Web.Mvc;

namespace Welrotec.Web.Core
{
    public static class ModelMetadataExtensions
    {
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
    }
}
