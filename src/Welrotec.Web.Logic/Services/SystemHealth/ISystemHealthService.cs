/*
 * Declares health checks where each Get method returns either a widget or status model, or a
 * sequence, for one monitored area. The two Test methods report database connectivity as a bool.
 */
using Welrotec.Web.Data.ViewModels.SystemHealth;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.SystemHealth
{
    public interface ISystemHealthService : ILogicService
    {
        List<InventoryDataFeed> GetInventoryDataFeeds();

        LicenseReconcileHealthStatusModel GetLicenseReconcile();

        BeaconStatusWidgetModel GetBeaconStatus();

        FNMEAAgentReportLogRotationWidgetModel GetFNMEAAgentReportLogRotationStatus();

        ARLWidgetModel GetARLHealthStatus();

        PURLWidgetModel GetPURLHealthStatus();

        SKUWidgetModel GetSKUHealthStatus();

        List<BusinessDataInputs> GetBusinessDataInputs();

        DataPlatformWidgetModel GetDataPlatformWidget();

        WebServiceAccountWidgetModel GetWebServiceAccountStatus();

        /// <summary>
        /// Pairs with GetImportResolverErrors below: this one returns a single widget model, and
        /// the other returns a sequence of individual error models.
        /// </summary>
        ImportResolverErrorWidgetModel GetImportResolverErrorResult();

        IEnumerable<ImportResolverErrorModel> GetImportResolverErrors();

        bool TestDatabaseConnections();

        bool TestFNMPSnapshotDatabaseConnection();
    }
}
