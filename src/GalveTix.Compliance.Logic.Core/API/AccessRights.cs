namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The access that a property adapter is loaded for.
    /// </summary>
    public enum AccessRights
    {
        Read = 1,
        Write = 2
    }
}
