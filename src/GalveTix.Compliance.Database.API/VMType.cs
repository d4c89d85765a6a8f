namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of virtual machines that the code names.
    /// </summary>
    public enum VMType
    {
        Unspecified = 0
    }
}
