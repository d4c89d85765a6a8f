namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// The type of a payment schedule; a contract's type names its equivalent.
    /// </summary>
    public enum PaymentScheduleType
    {
        Unknown = 0,

        MaintenanceAgreement = 1,

        SoftwareAssurance = 2
    }
}
