using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.LicenseManagement;
using DevExpress.Xpo;
using GalveTix.Compliance.Logic.Core;
using Welrotec.Web.Data.DataModels;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.ActivityLog
{
    /// <summary>
    /// Implementation of <see cref="IActivityLogService"/>.
    /// </summary>
    public class ActivityLogService : LogicServiceBase<IActivityLogService>, IActivityLogService
    {
        public ActivityLogService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// Get all activities
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ActivityLogListModel> GetAllActivities()
        {
            // Get all activities
            var result = this.Session.Query<ActivityLogListModel>();

            return result;
        }

        /// <summary>
        /// Gets a summary view of a specific activity/event
        /// </summary>
        /// <param name="eventID">EventID from the list activities page</param>
        /// <returns>An <see cref="ActivityLogDetailedModel"/> instance</returns>
        public ActivityLogDetailedModel GetDetailedView(int? eventID)
        {
            // Get the details
            var detailedModel = this.Session.Query<ActivityLogDetailedModel>().Where(e=> e.EventID == eventID).FirstOrDefault();
            // Returns null when no event matches, so targets are only queried for an event that
            // exists.
            if (detailedModel == null)
            {
                return null;
            }
            // Add the targets
            detailedModel.Targets = this.Session.Query<ActivityLogTargetsModel>().Where(t => t.EventID == eventID).ToList();

            return detailedModel;
        }

        /// <summary>
        /// Gets the current ActivityLog retention value.
        /// </summary>
        /// <returns></returns>
        public int GetActivityLogHistoryAgeDays()
        {
            // Activity log retention is stored under the device history age setting. A missing or
            // non-numeric value yields -1, which the setter below can never write because it
            // rejects negatives.
            var result = this.GetComplianceTenantSetting(XTenantConfigurationOptionEnum.enumDeviceHistoryAgeDays);

            int val;
            if (int.TryParse(result, out val))
            {
                return val;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Sets the ActivityLog retention value.
        /// </summary>
        public void SetActivityLogHistoryAgeDays(int value)
        {
            // Zero is accepted. Only negative values are rejected.
            if (value < 0)
            {
                throw new ArgumentException("value");
            }

            this.SetComplianceTenantSetting(XTenantConfigurationOptionEnum.enumDeviceHistoryAgeDays,
                value.ToString());
        }

    }
}
