namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An enterprise group with its extended details.
    /// </summary>
    public class GroupExtended
    {
    }
}
