namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A licence linked to a contract, as the search for licences to add to the contract's payment schedule finds it.
    /// </summary>
    public class PaymentScheduleLicenseSearchModel
    {
        public int ContractID { get; set; }

        public int SoftwareLicenseContractID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
