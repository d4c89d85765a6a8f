namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// A property of a SKU's definition, by its display name, with its value.
    /// </summary>
    public class SoftwareSkuPropertyValue
    {
        public string Property { get; set; }

        public string Value { get; set; }
    }
}
