namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An Oracle user counted by a licence over the instances allocated to it, with the unsaved changes of the licence's edit applied.
    /// </summary>
    public class OracleUserConsumptionListModel
    {
        public string OracleUser { get; set; }

        /// <summary>
        /// The number of the licence's instances on which the user has an account.
        /// </summary>
        public int Instances { get; set; }

        /// <summary>
        /// The licences that the user consumes.
        /// </summary>
        public int CountConsumed { get; set; }
    }
}
