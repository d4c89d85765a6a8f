namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An inventory beacon.
    /// </summary>
    public class Beacon
    {
    }
}
