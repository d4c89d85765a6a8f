namespace Welrotec.Web.Data.ViewModels
{
    public class PublisherListModel
    {
        public int VendorID { get; set; }

        public string Name { get; set; }
    }
}
