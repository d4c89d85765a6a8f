/*
 * Keeps values by name in a dictionary and the names in a separate list, so Keys reports them in
 * the order each was first set.
 */
using System.Collections.Generic;

namespace GalveTix.Implementation.Configuring.ConfApi
{
    /// <summary>
    /// Values of configuration properties kept in a dictionary, in the order they were first set.
    /// </summary>
    public class DictionaryValueProvider : IPropertyValueProvider
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
        private readonly List<string> m_Keys = new List<string>();

        public IEnumerable<string> Keys
        {
            // Returns a copy, so callers can call SetValue while enumerating it.
            get { return m_Keys.ToArray(); }
        }

        public bool HasValue(string name)
        {
            return m_Values.ContainsKey(name);
        }

        public string GetValue(string name)
        {
            string value;
            // An unknown name gives null; only HasValue tells it apart from a name set to null.
            return m_Values.TryGetValue(name, out value) ? value : null;
        }

        public void SetValue(string name, string value)
        {
            // Setting a known name again keeps its original place in Keys.
            if (!m_Values.ContainsKey(name))
            {
                m_Keys.Add(name);
            }
            m_Values[name] = value;
        }
    }
}
