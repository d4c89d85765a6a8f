namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationEdition
    {
        public int EditionId { get; set; }

        public string EditionName { get; set; }
    }
}
