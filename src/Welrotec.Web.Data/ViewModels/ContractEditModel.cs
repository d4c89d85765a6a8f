namespace Welrotec.Web.Data.ViewModels
{
    public class ContractEditModel
    {
        /// <summary>
        /// The contract types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedContractTypeIDsForCPW { get; set; }
    }
}
