namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The trees of groups (GroupTypeID).
    /// </summary>
    public enum EGroupType
    {
        Location = 1,
        CorporateUnit = 2,
        CostCenter = 3,
        Category = 4,
        Role = 5
    }
}
