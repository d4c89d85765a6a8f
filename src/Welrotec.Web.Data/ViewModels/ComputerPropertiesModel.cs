namespace Welrotec.Web.Data.ViewModels
{
    public class ComputerPropertiesModel
    {
        /// <summary>
        /// The key that stands for "on the premises" among the cloud service providers that host computers.
        /// </summary>
        public const int HostedLocationOptionOnPremises = 0;

        /// <summary>
        /// The computer types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedComplianceComputerTypeIDsForCPW { get; set; }
    }
}
