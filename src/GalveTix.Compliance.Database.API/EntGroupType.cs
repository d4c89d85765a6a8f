namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The trees of enterprise groups that can be imported (GroupTypeID).
    /// </summary>
    public enum EntGroupType
    {
        Location = 1,
        CorporateUnit = 2,
        CostCenter = 3,
        Category = 4,
        Role = 5,
        Entity = 6
    }
}
