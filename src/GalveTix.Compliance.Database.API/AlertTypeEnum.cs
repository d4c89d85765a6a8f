namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Kinds of alert that the program raises itself.
    /// </summary>
    public enum AlertTypeEnum
    {
        NewClientARLAvailable
    }
}
