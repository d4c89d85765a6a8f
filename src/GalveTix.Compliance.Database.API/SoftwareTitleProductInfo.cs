using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A product with its publisher's name (the database's view over the products and publishers).
    /// </summary>
    public class SoftwareTitleProductInfo : DatabaseObject
    {
        public int SoftwareTitleProductID { get; set; }

        public string ProductName { get; set; }

        public int SoftwareTitlePublisherID { get; set; }

        public string PublisherName { get; set; }

        public bool IsLocal { get; set; }
    }
}
