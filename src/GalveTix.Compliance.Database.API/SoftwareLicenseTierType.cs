namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tier of a licence.
    /// </summary>
    public enum SoftwareLicenseTierType
    {
    }
}
