namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kinds of object that have custom properties.
    /// </summary>
    public enum CustomPropertyType
    {
        SoftwareLicense = 1
    }
}
