using Welrotec.Web.Data.Models;

namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    /// <summary>
    /// The web service accounts widget of the system health page: the calls of the day against the tenant's daily limit.
    /// </summary>
    public class WebServiceAccountWidgetModel
    {
        public int AccessCount { get; set; }

        public int DailyLimit { get; set; }

        public bool HasAccessCount { get; set; }

        public float StatusPercentage { get; set; }

        public WebServiceAccountStatus Status { get; set; }
    }
}
