namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How a UI item's field is aligned (UIAlignmentTypeID).
    /// </summary>
    public enum UIAlignmentType
    {
        Right = 2
    }
}
