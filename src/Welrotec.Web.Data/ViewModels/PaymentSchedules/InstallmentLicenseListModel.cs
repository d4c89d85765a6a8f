namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    public class InstallmentLicenseListModel
    {
    }
}
