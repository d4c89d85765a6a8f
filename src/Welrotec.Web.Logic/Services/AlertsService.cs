using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services
{
    /// <summary>
    /// The alerts raised about the tenant's licences, purchases, contracts and computers, and their types.
    /// </summary>
    public class AlertsService : LogicServiceBase<IAlertsService>, IAlertsService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsService"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer for the active tenant</param>
        public AlertsService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// Every alert, with its type's name and its message, newest first.
        /// </summary>
        public IEnumerable<AlertView> GetAllAlerts()
        {
            return Session.Query<AlertView>().OrderByDescending(a => a.CreationDate).ToList();
        }

        /// <summary>
        /// Every type of alert, by name.
        /// </summary>
        public IEnumerable<AlertType> GetAllAlertTypes()
        {
            return Session.Query<AlertType>().OrderBy(t => t.Name).ToList();
        }
    }
}
