namespace GalveTix.Compliance.Data.API
{
    /// <summary>
    /// The kinds of objects with custom properties, by their custom property target type.
    /// </summary>
    public enum CustomPropertyObject
    {
        ApplicationEx = 3
    }
}
