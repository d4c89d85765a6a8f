namespace GalveTix.Compliance.Data.API
{
    /// <summary>
    /// The numbers by which the lists of objects ask for the custom properties of their kind
    /// (dbo.GetAllCustomPropertiesForObject). Users' is not the target type of their UI items (20), since the
    /// purchase order detail lists ask with that number.
    /// </summary>
    public static class ComplianceObjectType
    {
        public const int User = 8;
    }
}
