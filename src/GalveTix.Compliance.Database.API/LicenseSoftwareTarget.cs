namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application, product or licence that a search for software targets finds.
    /// </summary>
    public class LicenseSoftwareTarget
    {
    }
}
