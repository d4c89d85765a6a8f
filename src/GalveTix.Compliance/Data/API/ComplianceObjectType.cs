namespace GalveTix.Compliance.Data.API
{
    /// <summary>
    /// The types of objects that carry custom properties, as the target type IDs of their properties (dbo.TargetType).
    /// </summary>
    public static class ComplianceObjectType
    {
        public const int User = (int)DatabaseTargetType.User;
    }
}
