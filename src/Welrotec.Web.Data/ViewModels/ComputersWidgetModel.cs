namespace Welrotec.Web.Data.ViewModels
{
    public class ComputersWidgetModel
    {
        public int Months { get; set; }
    }
}
