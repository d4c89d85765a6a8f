namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Where a UI item goes relative to the item it is positioned to (UIInsertTypeID).
    /// </summary>
    public enum UIInsertType
    {
        Before = 1,
        After = 2,
        BeforeAll = 3
    }
}
