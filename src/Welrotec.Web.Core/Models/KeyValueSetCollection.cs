using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// Several keys with their values, as a filter that allows more than one value sends them.
    /// </summary>
    public class KeyValueSetCollection : List<KeyValueSet>
    {
    }
}
