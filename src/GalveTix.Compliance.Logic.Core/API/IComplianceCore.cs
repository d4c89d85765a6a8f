namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The core compliance logic, for the calls that the web logic does not hold itself.
    /// </summary>
    public interface IComplianceCore
    {
    }
}
