namespace Welrotec.Web.Data.ViewModels
{
    public class ActivityTypeMonitored
    {
        public int ActivityTypeId { get; set; }
    }
}
