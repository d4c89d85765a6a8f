namespace GalveTix.Compliance.Data.API
{
    /// <summary>
    /// The types of objects that the tenant can add custom properties to (the keys of dbo.TargetType). Computers and
    /// vendors are numbered as CustomPropertyHelper reads their UI items, as hosts and publishers.
    /// </summary>
    public enum DatabaseTargetType
    {
        SoftwareLicense = 1,
        ComputerProperties = 14,
        SoftwareTitle = 3,
        Asset = 4,
        Contract = 5,
        Vendor = 24,
        PurchaseOrderDetail = 7,
        User = 20
    }
}
