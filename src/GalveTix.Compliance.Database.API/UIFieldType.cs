namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kind of field that a UI item is (UIFieldTypeID).
    /// </summary>
    public enum UIFieldType
    {
        String = 1
    }
}
