namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How long a licence lasts.
    /// </summary>
    public enum SoftwareLicenseDuration
    {
    }
}
