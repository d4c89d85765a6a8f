using System.Collections.Generic;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// Values of configuration properties by their unique names.
    /// </summary>
    public interface IPropertyValueProvider
    {
        IEnumerable<string> Keys { get; }

        bool HasValue(string name);

        string GetValue(string name);

        void SetValue(string name, string value);
    }
}
