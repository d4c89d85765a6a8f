using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The items that a filter selects, each by a key made of its kind's letter and its ID (such as
    /// "A12" for the licence 12), with its display name.
    /// </summary>
    public class FilterKeyValueSetCollection : List<KeyValuePair<string, string>>
    {
    }
}
