namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The key that an inventory source (feed) gives a computer.
    /// </summary>
    public class ComputerExternalDetailModel
    {
        public int ComplianceComputerID { get; set; }

        public int? FeedID { get; set; }

        public int ExternalID { get; set; }
    }
}
