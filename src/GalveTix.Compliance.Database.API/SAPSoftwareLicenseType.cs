namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The SAP type of a licence.
    /// </summary>
    public enum SAPSoftwareLicenseType
    {
    }
}
