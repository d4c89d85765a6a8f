using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Finds value ranges in the data resources: the display names of an enum's values, or the values
    /// of a model property whose resource keys start with the property's name.
    /// </summary>
    public interface IResourceValueRangeLookupStrategy
    {
        IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata);

        IList<KeyValuePair<object, string>> LookupForEnum(Type enumType);

        IList<KeyValuePair<object, string>> LookupForProperty(Type containerType, Type propertyType, string propertyName);
    }
}
