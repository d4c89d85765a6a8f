namespace Welrotec.Web.Data.ViewModels.Contracts
{
    /// <summary>
    /// An asset covered by a contract, as the contract's list of assets shows it.
    /// </summary>
    public class ContractAssetsListModel
    {
        /// <summary>
        /// Key of the asset; the list shows it by its short description.
        /// </summary>
        public int AssetID { get; set; }

        public string ShortDescription { get; set; }
    }
}
