/*
 * Reads software usage records for a date range from the inventory database session. The session
 * is pointed at a table function that takes the two dates as arguments, and is then queried as the
 * usage view model.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.IMSoftwareUsage
{
    /// <summary>
    /// IMServices that handles the software usage operations
    /// </summary>
    internal class IMSoftwareUsageService : LogicServiceBase<IIMSoftwareUsageService>, IIMSoftwareUsageService
    {
        private IInventoryDatabaseSession m_imSession;
        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="databaseLayer"></param>
        /// <param name="imSession"></param>
        public IMSoftwareUsageService(IComplianceDatabaseLayer databaseLayer, IInventoryDatabaseSession imSession)
            : base(databaseLayer)
        {

            Ensure.ArgumentNotNull("imSession", imSession);
            m_imSession = imSession;
        }

        public IEnumerable<Data.ViewModels.IMSoftwareUsageModel> GetSoftwareUsageRecords(DateTime startDate, DateTime endDate)
        {
            // The override must come before the query. It maps the model type to the function
            // called with startDate and endDate instead of to a plain table.
            m_imSession.Session.OverrideTableName<Data.ViewModels.IMSoftwareUsageModel>("dbo.List_SoftwareUsageRecords({0}, {1})", startDate, endDate);
            var usageData = m_imSession.Session.Query<Data.ViewModels.IMSoftwareUsageModel>();
            // The query is returned without ToList or ToArray, so the rows are read when the
            // caller enumerates them.
            return usageData;

        }

    }

}
