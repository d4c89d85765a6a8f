namespace GalveTix.Compliance.Data.API
{
    /// <summary>
    /// The types of objects that the tenant can add custom properties to (the keys of dbo.TargetType).
    /// </summary>
    public enum DatabaseTargetType
    {
        SoftwareLicense = 1,
        ComputerProperties = 2,
        SoftwareTitle = 3,
        Asset = 4,
        Contract = 5,
        Vendor = 6,
        PurchaseOrderDetail = 7,
        User = 20
    }
}
