namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kinds of document attached to objects.
    /// </summary>
    public enum DocumentType
    {
        File = 1,
        DocumentMicrosoftLicensingStatement = 2
    }
}
