namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// Proposes, accepts, ignores and recalculates updates to licences.
    /// </summary>
    public class LicenseUpdateEngine
    {
    }
}
