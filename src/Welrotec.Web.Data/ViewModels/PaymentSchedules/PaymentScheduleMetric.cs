namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// What a payment schedule's installments are measured by (its category).
    /// </summary>
    public enum PaymentScheduleMetric
    {
        Default = 1,

        SeatEntitlement = 2
    }
}
