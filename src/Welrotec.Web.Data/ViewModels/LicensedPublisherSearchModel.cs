namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A publisher, as the licensed publisher search shows it.
    /// </summary>
    public class LicensedPublisherSearchModel
    {
        public int PublisherID { get; set; }

        public string Publisher { get; set; }
    }
}
