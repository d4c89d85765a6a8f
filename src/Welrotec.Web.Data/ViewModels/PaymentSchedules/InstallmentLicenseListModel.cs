namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A licence covered by an installment of a payment schedule, as the list of licence payments due shows it.
    /// </summary>
    public class InstallmentLicenseListModel : InstallmentListModel
    {
        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
