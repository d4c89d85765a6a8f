namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A publisher, as the publisher search shows it.
    /// </summary>
    public class PublisherSearchModel
    {
        public int SoftwareTitlePublisherID { get; set; }

        public string Publisher { get; set; }

        public string PublisherName { get; set; }

        public bool IsLocal { get; set; }
    }
}
