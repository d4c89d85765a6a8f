namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Whether a use right of a licence is taken from a contract, and from which.
    /// </summary>
    public class InheritFromContract
    {
    }
}
