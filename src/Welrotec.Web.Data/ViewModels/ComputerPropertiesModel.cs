namespace Welrotec.Web.Data.ViewModels
{
    public class ComputerPropertiesModel
    {
        /// <summary>
        /// The computer types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedComplianceComputerTypeIDsForCPW { get; set; }
    }
}
