using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// The column mappings of a compiled custom view, in the order of its result columns.
    /// </summary>
    public class CustomViewColumnMappingCollection : List<CustomViewColumnMapping>
    {
    }
}
