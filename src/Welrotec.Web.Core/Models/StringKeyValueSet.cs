namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// A text key with its text value.
    /// </summary>
    public class StringKeyValueSet
    {
        public StringKeyValueSet()
        {
        }

        public StringKeyValueSet(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
