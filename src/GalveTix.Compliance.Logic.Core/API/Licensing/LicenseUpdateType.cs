namespace GalveTix.Compliance.Logic.Core.API.Licensing
{
    /// <summary>
    /// What a proposed update to a licence changes.
    /// </summary>
    public enum LicenseUpdateType
    {
        None,

        Title,

        LicenseType,

        UseRight
    }
}
