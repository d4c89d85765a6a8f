namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// How a licence's maintenance is counted.
    /// </summary>
    public enum LicenseMaintenanceType
    {
        None = 0,

        Contract = 1,

        FixedQuantity = 2,

        UnlimitedContract = 3
    }
}
