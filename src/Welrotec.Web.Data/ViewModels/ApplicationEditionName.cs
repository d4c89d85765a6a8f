namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationEditionName
    {
        public string EditionName { get; set; }
    }
}
