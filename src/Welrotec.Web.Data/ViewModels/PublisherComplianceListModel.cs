namespace Welrotec.Web.Data.ViewModels
{
    public class PublisherComplianceListModel
    {
        public int PublisherID { get; set; }

        public string PublisherName { get; set; }
    }
}
