/*
 * Fetches system shutdown messages through a stored procedure that, as its name says, removes
 * expired entries and returns the rest. The method carries a cache attribute scoped to the current
 * culture with a value of 300.
 */
using Welrotec.Web.Core.Caching;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Warnings
{
    public class WarningsService : LogicServiceBase<IWarningsService>, IWarningsService
    {
        public WarningsService(IComplianceDatabaseLayer database)
            : base(database)
        {
        }

        [CacheAttribute(CacheScope.CurrentCulture, 300)]
        public IEnumerable<SystemShutdownI18N> GetShutdownMessages()
        {
            return DatabaseLayer.Procedures.SystemShutdownI18NRemoveExpiredAndGetAll();
        }
    }
}
