namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// An asset linked to a contract, as the search for assets to add to the contract's payment schedule finds it.
    /// </summary>
    public class PaymentScheduleAssetSearchModel
    {
        public int ContractId { get; set; }

        public int AssetContractId { get; set; }

        public int AssetID { get; set; }

        public string Description { get; set; }
    }
}
