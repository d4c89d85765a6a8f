using System.Collections.Generic;

namespace Welrotec.Web.Core.Extensions
{
    /// <summary>
    /// A dictionary that is kept in a serialized form, such as the settings that an operator's session carries.
    /// </summary>
    public class DictionarySerializable<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
