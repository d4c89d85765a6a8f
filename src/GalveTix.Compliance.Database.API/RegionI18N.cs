namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A region of the world, by which PVU consumption is counted, with its name in the current language.
    /// </summary>
    public class RegionI18N : Region
    {
    }
}
