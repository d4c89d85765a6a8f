namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A name and value of an instance, as dbo.InstanceAttributeGetAllByInstanceID answers them.
    /// </summary>
    public class AttributeInfo
    {
        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }
    }
}
