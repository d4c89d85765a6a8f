namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// The frequency of a payment schedule's installments: the period types, by their IDs.
    /// </summary>
    public enum PaymentScheduleFrequency
    {
        None = 1,

        OneTimeCharge = 2,

        EveryMonth = 3,

        Every3Months = 4,

        Every6Months = 5,

        Every12Months = 6
    }
}
