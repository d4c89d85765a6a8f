namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The state of a proposed update to a licence.
    /// </summary>
    public enum SoftwareLicenseProposalType
    {
        Added = 1,

        Ignored
    }
}
