namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A licence covered by a payment schedule, as its grid lists it.
    /// </summary>
    public class PaymentScheduleLicenseListModel
    {
        public int PaymentScheduleID { get; set; }

        public int SoftwareLicenseContractID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
