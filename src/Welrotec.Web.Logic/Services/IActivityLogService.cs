/*
 * Declares the activity log service: listing, a detail view by nullable event id, and a get and
 * set pair for history age in days.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services
{
    public interface IActivityLogService : ILogicService
    {
        IEnumerable<ActivityLogListModel> GetAllActivities();

        ActivityLogDetailedModel GetDetailedView(int? eventID);
        int GetActivityLogHistoryAgeDays();

        void SetActivityLogHistoryAgeDays(int value);


    }
}
