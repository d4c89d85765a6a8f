namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// A named value read from an imported record.
    /// </summary>
    public class NameValue
    {
        public NameValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
