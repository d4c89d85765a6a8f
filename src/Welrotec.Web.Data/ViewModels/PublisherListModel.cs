namespace Welrotec.Web.Data.ViewModels
{
    public class PublisherListModel
    {
        public int VendorID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The publisher's ID: its vendor's.
        /// </summary>
        public int PublisherID
        {
            get { return VendorID; }
        }
    }
}
