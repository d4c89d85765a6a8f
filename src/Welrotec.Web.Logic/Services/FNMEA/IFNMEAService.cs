using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// Implementations hold resources that must be released, so whoever creates or resolves this
    /// service is responsible for disposing it.
    /// </summary>
    public interface IFNMEAService : ILogicService, IDisposable
    {

        /// <summary>
        /// Get Feature Usage Summary Report Data.
        /// </summary>
        /// <param name="queryParams">Query Parameters.</param>     
        /// <param name="forceGenerate">if set to <c>true</c> [force generate].</param>    
        /// <param name="ViewBag">The view bag.</param>
        /// <param name="validationError">if set to <c>true</c> [validation error].</param>
        /// <returns>Feature Usage Summary Data</returns>
        IEnumerable<FeatureUsageSummaryModel> GetDataForFeatureUsageSummaryReport(FeatureUsageSummaryParams queryParams, bool forceGenerate, object ViewBag, bool validationError);

        /// <summary>
        /// Get Peak Usage and Denial Chart Data.
        /// </summary>
        /// <param name="queryParams">Query Parameters.</param>
        /// <param name="forceGenerate">if set to <c>true</c> [force generate].</param>
        /// <param name="ViewBag">The view bag.</param>
        /// <param name="validationError">if set to <c>true</c> [validation error].</param>
        /// <returns>Data for Peak Usage and Denial Chart.</returns>
        IEnumerable<PeakUsageDenialChartModel> GetDataForPeakUsageDenialReportData(PeakUsageDenialParams queryParams, bool forceGenerate, object ViewBag, bool validationError);

        /// <summary>
        /// Get Peak Usage and Denial Report Data.
        /// </summary>
        /// <param name="data">The Peak usage denials data.</param>
        /// <returns>Peak usage and denial report data.</returns>
        IEnumerable<MultipleSeriesChartModel> GetDataForPeakUsageDenialReport(IEnumerable<PeakUsageDenialChartModel> data);

        /// <summary>
        /// Get List of Publishers.
        /// </summary>
        /// <param name="searchText">Search Publisher Text.</param>
        /// <returns>List of Publisher.</returns>
        IEnumerable<FeatureUsageSummaryPublisherListModel> SearchPublishers(string searchText);

        /// <summary>
        /// Get List of License Servers.
        /// </summary>
        /// <param name="searchText">Search LicenseServers Text.</param>
        /// <param name="searchParams">Search Parameters.</param>
        /// <returns>List of License Servers.</returns>
        IEnumerable<FeatureUsageSummaryLicenseServerListModel> SearchLicenseServers(string searchText, StringKeyValueSetCollection searchParams);

        /// <summary>
        /// Get List of Features.
        /// </summary>
        /// <param name="searchText">Search text.</param>
        /// <param name="searchParams">List of LicenseServer IDs.</param>
        /// <returns>List of features for selected license server(s).</returns>
        IEnumerable<FeatureUsageSummaryFeatureListModel> SearchFeatures(string searchText, string searchParams);

        /// <summary>
        /// This takes the same parameter type as GetDataForPeakUsageDenialReportData but returns
        /// chart series directly, the type GetDataForPeakUsageDenialReport produces. Unlike the
        /// other report methods, it takes no view bag or validation flag. The generate flag plays
        /// the role of forceGenerate.
        /// </summary>
        IEnumerable<MultipleSeriesChartModel> GetPudChartData(PeakUsageDenialParams queryParams, bool generate);

        /// <summary>
        /// This returns a single drill-through chart model rather than a sequence. The generate
        /// flag follows the same convention as GetPudChartData.
        /// </summary>
        DrillThroughChartModel GetSampleDrillThroughChartData(DrillThroughSampleParams queryParams, bool generate);
    }
}
