/*
 * Declares the alerts service, returning all alerts as AlertView and all alert types as AlertType.
 */
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services
{
    public interface IAlertsService : ILogicService
    {
        IEnumerable<AlertView> GetAllAlerts();

        IEnumerable<AlertType> GetAllAlertTypes();
    }
}
