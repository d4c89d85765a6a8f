namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The value of a policy property, by the property's unique name.
    /// </summary>
    public class PropertyValue
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
