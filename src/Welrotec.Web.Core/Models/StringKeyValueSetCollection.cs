using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A list of text keys with text values.
    /// </summary>
    public class StringKeyValueSetCollection : List<StringKeyValueSet>
    {
    }
}
