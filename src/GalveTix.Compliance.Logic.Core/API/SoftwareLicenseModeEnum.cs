namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Licence types that the licence logic treats apart, by their IDs.
    /// </summary>
    public enum SoftwareLicenseModeEnum
    {
        Standard = 1,

        UserProvided,

        OAUDU
    }
}
