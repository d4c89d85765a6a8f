namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class Product
    {
        public int ApplicationId { get; set; }

        public string ApplicationName { get; set; }
    }
}
