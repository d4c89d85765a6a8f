namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Maintenance: whether a licence is covered by it (the licence lists' filter), and how the maintenance of a
    /// licence that a purchase is processed into is set (a SKU's or a recommendation's maintenance type).
    /// </summary>
    public enum MaintenanceType
    {
        MaintenanceYes = 1,

        MaintenanceNo = 2,

        CopyProcessDates = 3,

        UseContractExpiry = 4,

        UseCustomDates = 5,

        NoMaintenance = 6
    }
}
