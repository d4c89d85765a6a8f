namespace Welrotec.Web.Data.ViewModels.Reports
{
    /// <summary>
    /// A product, as the application drop-downs offer it.
    /// </summary>
    public class Product
    {
        public int ApplicationId { get; set; }

        public string ApplicationName { get; set; }

        public int PublisherId { get; set; }
    }
}
