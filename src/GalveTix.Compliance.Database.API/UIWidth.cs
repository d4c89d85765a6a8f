namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The widths of a UI item's field.
    /// </summary>
    public enum UIWidth
    {
        TextBoxSize = 300
    }
}
