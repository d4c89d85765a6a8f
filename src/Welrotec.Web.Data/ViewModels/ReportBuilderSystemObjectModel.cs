namespace Welrotec.Web.Data.ViewModels
{
    public class ReportBuilderSystemObjectModel
    {
        public string Name { get; set; }
    }
}
