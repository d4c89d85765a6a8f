namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An edition name of a product, as the edition name drop-down offers it.
    /// </summary>
    public class ApplicationEditionName
    {
        public int EditionId { get; set; }

        public string ProductName { get; set; }

        public string EditionName { get; set; }
    }
}
