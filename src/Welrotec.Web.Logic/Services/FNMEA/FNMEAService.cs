/*
 * Fetches feature usage and peak usage/denial data from a remote data server and shapes it for
 * report views and charts. Every remote call goes through GetUASResponse, which POSTs a JSON body
 * to the server's base URL plus a servlet path. The base URL is resolved from app settings first,
 * then a tenant setting, then a server setting. The two report methods pass a fetch callback to
 * GetFNMEAReportResults, and GetDataForPeakUsageDenialReport turns the returned result into Peak
 * Usage, Availability and Denial series. The search methods return picker items with '|'-joined
 * IDs, which the private helpers split back into request fields. GetSampleDrillThroughChartData
 * uses only built-in sample points and never contacts the server.
 */
#region Using

using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Reports;
using GalveTix.Compliance.Database.API;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

#endregion

using System.Web.Mvc; 


namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    ///  Retrieves feature usage report data from the FNMEA data server.
    /// </summary>
    public class FNMEAService : LogicServiceBase<IFNMEAService>, IFNMEAService
    {
        /// <summary>
        /// Setting key for the data server URL. GetDataServerUrl uses the same key for the
        /// tenant-level setting and the server-level setting.
        /// </summary>
        private const int FNMEADataServerUrlSettingId = 154;

        /// <summary>
        /// One logger for all instances. Every catch block logs through it and then rethrows, so
        /// callers still see the original exception.
        /// </summary>
        private static readonly ILogger log = LogManager.GetLogger<FNMEAService>();
        /// <summary>
        /// Used only to turn the fixed system ID -70001 into a report ID for the snapshot pipeline.
        /// </summary>
        private readonly IReportsService m_ReportsService;

        #region Constructors


        public FNMEAService(IComplianceDatabaseLayer databaseLayer, IReportsService reportsService)
            : base(databaseLayer)
        {
            // The database layer goes to the base class, which supplies DatabaseLayer, Session and
            // CurrentTenantUID to the methods below.
            m_ReportsService = reportsService;
        }
        #endregion

        #region Public method


        /// <summary>
        /// Loads the feature usage summary rows through the snapshot pipeline and sets "Is...Shown"
        /// flags on viewBag. Each flag marks a column for the view to display.
        /// </summary>
        public IEnumerable<FeatureUsageSummaryModel> GetDataForFeatureUsageSummaryReport(FeatureUsageSummaryParams queryParams, bool forceGenerate, dynamic viewBag, bool validationError)
        {            
            // The caller's forceGenerate value is replaced here. Generation is forced exactly when
            // validationError is false, and a validation error lets the pipeline return without
            // forcing a new run.
            forceGenerate = !validationError;
            // The lambda only describes how to fetch fresh data. Whether it runs is decided inside
            // GetFNMEAReportResults by the snapshot manager, based on forceGenerate.
            var data = GetFNMEAReportResults(m_ReportsService.GetReportIdFromSystemId(-70001), queryParams, forceGenerate, () => 
            {
                var summaryList = new List<FeatureUsageSummaryModel>();
                try
                {
                    // BuildFeatureUsageSummaryReportParams turns the picker selections into the
                    // request body. The server's JSON reply is a list of summary rows.
                    var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/featureUsage", BuildFeatureUsageSummaryReportParams(queryParams));

                    //Deserialize the JSON string to object
                    var summaryListOrigin = JsonConvert.DeserializeObject<List<FeatureUsageSummaryModel>>(response);

                    // Rows are numbered in response order starting at 10. Three rows get
                    // Summary_ID values 10, 11 and 12.
                    var count = 10;
                    summaryListOrigin.ForEach(x =>
                    {
                        x.Summary_ID = count++;                        
                    });

                    return summaryListOrigin;
                }
                catch (Exception e)
                {
                    // The exception is logged here and rethrown unchanged, so the snapshot
                    // pipeline and the caller still receive it.
                    log.Error(e, ("Feature usage summary report error."));
                    throw;
                }
            });

            // Columns are decided from the first row only. A field that is null in row one hides
            // its column even if later rows carry a value.
            if(data!=null && data.Count() >0)
            {
                var model = data.First();
                // Flags are only ever set to true, never to false. The view must treat an unset
                // flag as "not shown", including when there is no data.
                if (model.AssetInfo != null) { viewBag.IsAssetInfoShown = true; }
                if (model.LicenseKey != null) { viewBag.IsLicenseKeyShown = true; }
                if (model.Version != null) { viewBag.IsVersionShown = true; }
                if (model.Org != null) { viewBag.IsOrgShown = true; }
                if (model.User != null) { viewBag.IsUserShown = true; }
                if (model.ExpDate != null) { viewBag.IsExpDateShown = true; }
                if (model.Interval != null) { viewBag.IsEventSummaryIntervalShown = true; }
                if (model.UserGroup != null) { viewBag.IsUserGroupShown = true; }
                if (model.UserDisplayName != null) { viewBag.IsUserDisplayNameShown = true; }
                if (model.UserPlatform != null) { viewBag.IsUserPlatformShown = true; }
                if (model.UserProject != null) { viewBag.IsUserProjectShown = true; }
                if (model.VendorString != null) { viewBag.IsVendorString = true; }
                if (model.FeatureHostID != null) { viewBag.IsFeatureHostIDShown = true; }
                if (model.EvvodorLicensingVersion != null) { viewBag.IsEvvodorLicensingVersionShown = true; }
                if (model.UserIPAddress != null) { viewBag.IsUserIPAddressShown = true; }
                if (model.ProductVersion != null) { viewBag.IsProductVersionShown = true; }
                if (model.VendorDefinedString != null) { viewBag.IsVendorDefinedStringShown = true; }
                // The denial column follows the request option ShowDenial, not the data in the
                // row.
                if (queryParams.ShowDenial) { viewBag.IsDenialShown = true; }                
            }

            return data;
        }

        /// <summary>
        /// Gets the data for peak usage denial report.
        /// </summary>
        /// <param name="queryParams">The query parameters.</param>
        /// <param name="forceGenerate">if set to <c>true</c> [generate].</param>
        /// <returns>IEnumerable&lt;PeakUsageDenialChartModel&gt;.</returns>
        public IEnumerable<PeakUsageDenialChartModel> GetDataForPeakUsageDenialReportData(PeakUsageDenialParams queryParams, bool forceGenerate, dynamic viewBag, bool validationError)
        {
            // This uses the same system ID, -70001, as the summary report, so both reports resolve
            // to the same report ID.
            var data = GetFNMEAReportResults(m_ReportsService.GetReportIdFromSystemId(-70001), queryParams, forceGenerate, () =>
            {
                try
                {
                    // The peak usage/denial endpoint returns a single JSON object, not a list.
                    var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/peakUsageDenial", BuildPeakUsageDenialyReportParams(queryParams));
                    var allDatalist = new List<PeakUsageDenialChartModel>();                    
                    // The single object is wrapped in a one-element list because the snapshot
                    // pipeline works with sequences of models.
                    allDatalist.Add(JsonConvert.DeserializeObject<PeakUsageDenialChartModel>(response));
                    return allDatalist;
                }
                catch (Exception e)
                {
                    log.Error(e, ("Peak usage denial report error."));
                    throw;
                }                
            });

            return data;
        }

        /// <summary>
        /// Gets the peak usage denial report data.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>MultipleSeriesChartModel.</returns>
        public IEnumerable<MultipleSeriesChartModel> GetDataForPeakUsageDenialReport(IEnumerable<PeakUsageDenialChartModel> data)
        {
            //data is null or enumerable empty there is no more things to do and return empty enumerable object..
            var result = new List<MultipleSeriesChartModel>();
            // A null or empty input yields an empty list of series instead of an exception.
            if (data == null || !data.Any())
            {
                return result;
            }
            // Only the first model is used, which matches the one-element list built by
            // GetDataForPeakUsageDenialReportData.
            var model = data.First();

            // Each of the three series gets its own fixed DataPointKey (1, 2 or 3). All points in
            // a series share that key, and points are matched across series by their Name.
            var peakUsageChartModel = new List<SeriesChartModel>();
            foreach (var pt in model.Points)
            {
                peakUsageChartModel.Add( 
                    new SeriesChartModel(){DataPointKey = 1,
                    DataPointName =  pt.Name, 
                    DataPointValue = pt.PeakUsage});
            }
            
            result.Add( 
                        new MultipleSeriesChartModel
                         { 
                             SeriesData = peakUsageChartModel,
                             SeriesName = "Peak Usage" 
                         });

            var availabilityChartModel = new List<SeriesChartModel>();
            foreach (var pt in model.Points)
            {
                availabilityChartModel.Add(
                    new SeriesChartModel()
                    {
                        DataPointKey = 2,
                        DataPointName = pt.Name,
                        DataPointValue = (pt.Availability - pt.PeakUsage)
                    });
            }
            result.Add(
                        new MultipleSeriesChartModel
                        {
                            SeriesData = availabilityChartModel,
                            SeriesName = "Availability"
                        });

            var denialChartModel = new List<SeriesChartModel>();
            foreach (var pt in model.Points)
            {
                denialChartModel.Add(
                    new SeriesChartModel()
                    {
                        DataPointKey = 3,
                        DataPointName = pt.Name,
                        DataPointValue = pt.Denial
                    });
            }
            result.Add(
                        new MultipleSeriesChartModel
                        {
                            SeriesData = denialChartModel,
                            SeriesName = "Denial"
            });

            return result;
        }

        /// <summary>
        /// Gets the peak usage and denial chart data json.
        /// </summary>
        /// <param name="queryParams">The query params.</param>
        /// <param name="generate">if set to <c>true</c> [generate].</param>
        /// <returns>IEnumerable&lt;MultipleSeriesChartModel&gt;.</returns>
        public IEnumerable<MultipleSeriesChartModel> GetPudChartData(PeakUsageDenialParams queryParams, bool generate)
        {
            // Builds the same three series as GetDataForPeakUsageDenialReport, but from a live
            // request each time. The snapshot pipeline is not involved.
            var result = new List<MultipleSeriesChartModel>();

            try
            {
                // This is the same endpoint and request body as the report data call. Only how the
                // reply is handled differs.
                var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/peakUsageDenial", BuildPeakUsageDenialyReportParams(queryParams));
                //Deserialize the JSON string to object
                var viewModel = JsonConvert.DeserializeObject<PeakUsageDenialChartModel>(response);

                #region Set ViewModel property
                var peakUsageChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    peakUsageChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = 1,
                            DataPointName = pt.Name,
                            DataPointValue = pt.PeakUsage
                        });
                }

                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = peakUsageChartModel,
                                SeriesName = "Peak Usage"
                            });

                var availabilityChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    availabilityChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = 2,
                            DataPointName = pt.Name,
                            DataPointValue = (pt.Availability - pt.PeakUsage)
                        });
                }
                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = availabilityChartModel,
                                SeriesName = "Availability"
                            });

                var denialChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    denialChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = 3,
                            DataPointName = pt.Name,
                            DataPointValue = pt.Denial
                        });
                }
                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = denialChartModel,
                                SeriesName = "Denial"
                            });

                #endregion
            }
            catch (Exception e)
            {
                // Logged with its own message so chart-data failures can be told apart from
                // report-data failures, then rethrown.
                log.Error(e, ("Peak usage denial report error (cahrt data)."));
                throw;
            }
            return result;
        }

        /// <summary>
        /// Gets the sample drill through chart data.
        /// </summary>
        /// <param name="queryParams">The query parameters.</param>
        /// <param name="generate">if set to <c>true</c> [generate].</param>
        /// <returns>DrillThroughChartModel.</returns>
        public DrillThroughChartModel GetSampleDrillThroughChartData(DrillThroughSampleParams queryParams, bool generate)
        {
            // Returns a drill-through chart built entirely from the hard-coded sample points
            // below. No remote call is made, and generate is not read.
            var result = new List<MultipleSeriesChartModel>();

            // The top level holds five yearly points, each dated 1 March of its year, with the
            // year as the point name.
            var viewModel =
            new PeakUsageDenialChartModel()
            {
                Feature = "Some feature",
                Points = new List<PeakUsageDenialPoint>()
                {
                    new PeakUsageDenialPoint() { Availability = 12, Denial = 1, Name = "2010", PeakUsage = 24, Date = new DateTime(2010, 03, 01) },
                    new PeakUsageDenialPoint() { Availability = 10, Denial = 2, Name = "2011", PeakUsage = 20, Date = new DateTime(2011, 03, 01) },
                    new PeakUsageDenialPoint() { Availability = 8, Denial = 4, Name = "2012", PeakUsage = 14, Date = new DateTime(2012, 03, 01) },
                    new PeakUsageDenialPoint() { Availability = 4, Denial = 6, Name = "2013", PeakUsage = 10, Date = new DateTime(2013, 03, 01) },
                    new PeakUsageDenialPoint() { Availability = 1, Denial = 8, Name = "2014", PeakUsage = 4, Date = new DateTime(2014, 03, 01) }
                }
            };

            // Drilling down happens only when a point key is given (not 0) and the period has both
            // From and To set. Otherwise the yearly points are returned as they are.
            if (queryParams.DataPointKey != default(int) && queryParams.Period != null && queryParams.Period.To != null && queryParams.Period.From != null)
            {
                // Maps each point's Date.GetHashCode() back to its date. Series points below use
                // the same hash as their DataPointKey, so a clicked key can be found here.
                // ToDictionary throws if two dates share a hash; the five sample dates are
                // distinct.
                var dictionary = viewModel.Points.ToDictionary((x) => x.Date.GetHashCode(), x => x.Date);
                // The points are cleared after the dictionary is built. The dates needed for the
                // lookup are already held in the dictionary.
                viewModel.Points.Clear();
                if (dictionary.ContainsKey(queryParams.DataPointKey))
                {
                    // A matching key means a yearly point was clicked. Its year becomes a month
                    // level anchored on the 15th. Clicking the 2012 point gives January to April
                    // 2012, dated 15 January to 15 April.
                    var currentDate = dictionary[queryParams.DataPointKey];
                    var midLevelDateTime = new DateTime(currentDate.Year, 1, 15);
                    viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 1, Denial = 4, Name = "January " + midLevelDateTime.Year, PeakUsage = 1, Date = midLevelDateTime });
                    viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 2, Denial = 3, Name = "February " + midLevelDateTime.Year, PeakUsage = 2, Date = midLevelDateTime.AddMonths(1) });
                    viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 3, Denial = 2, Name = "March " + midLevelDateTime.Year, PeakUsage = 2, Date = midLevelDateTime.AddMonths(2) });
                    viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 4, Denial = 1, Name = "April " + midLevelDateTime.Year, PeakUsage = 1, Date = midLevelDateTime.AddMonths(3) });
                }
                else
                {
                    // A key that is not a yearly point, such as a month key, leads to the day/week
                    // level. The display options are exposed here so the chart state can offer a
                    // switch between them.
                    viewModel.SelectedOption = queryParams.DisplayOption;
                    viewModel.DisplayOptions = new string[] { "Days", "Weeks" };
                    // A DisplayOption of 0 selects the day points. Any other value selects the
                    // week points.
                    if (queryParams.DisplayOption == default(int))
                    {
                        // IsLastLevel marks these points as the deepest level. It is copied into
                        // every series point below.
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 2, Denial = 2, Name = "Day 1", PeakUsage = 5, Date = new DateTime(2014, 1, 1), IsLastLevel = true });
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 4, Denial = 2, Name = "Day 2", PeakUsage = 6, Date = new DateTime(2014, 1, 2), IsLastLevel = true });
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 3, Denial = 2, Name = "Day 4", PeakUsage = 2, Date = new DateTime(2014, 1, 4), IsLastLevel = true });
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 4, Denial = 2, Name = "Day 6", PeakUsage = 6, Date = new DateTime(2014, 1, 6), IsLastLevel = true });
                    }
                    else
                    {
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 2, Denial = 2, Name = "1st week", PeakUsage = 5, Date = new DateTime(2014, 1, 1), IsLastLevel = true });
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 4, Denial = 2, Name = "2nd week", PeakUsage = 6, Date = new DateTime(2014, 1, 14), IsLastLevel = true });
                        viewModel.Points.Add(new PeakUsageDenialPoint() { Availability = 3, Denial = 2, Name = "3rd week", PeakUsage = 2, Date = new DateTime(2014, 1, 21), IsLastLevel = true });
                    }
                }
            }
            {
                // This bare block always runs, both after a drill-down and without one. It turns
                // whatever points remain into three series.
                var peakUsageChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    peakUsageChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = pt.Date.GetHashCode(),
                            DataPointName = pt.Name,
                            DataPointValue = pt.PeakUsage,
                            DataPointDate = pt.Date,
                            IsLastLevel = pt.IsLastLevel
                        });
                }

                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = peakUsageChartModel,
                                SeriesName = "Peak Usage"
                            });

                var availabilityChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    availabilityChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = pt.Date.GetHashCode(),
                            DataPointName = pt.Name,
                            DataPointValue = (pt.Availability - pt.PeakUsage),
                            DataPointDate = pt.Date,
                            IsLastLevel = pt.IsLastLevel
                        });
                }
                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = availabilityChartModel,
                                SeriesName = "Availability"
                            });

                var denialChartModel = new List<SeriesChartModel>();
                foreach (var pt in viewModel.Points)
                {
                    denialChartModel.Add(
                        new SeriesChartModel()
                        {
                            DataPointKey = pt.Date.GetHashCode(),
                            DataPointName = pt.Name,
                            DataPointValue = pt.Denial,
                            DataPointDate = pt.Date,
                            IsLastLevel = pt.IsLastLevel
                        });
                }
                result.Add(
                            new MultipleSeriesChartModel
                            {
                                SeriesData = denialChartModel,
                                SeriesName = "Denial"
                            });

                // The query parameters, the series and the display options go to
                // DrillThroughChartStateBuilder. Its built state is returned together with the
                // series.
                var state =
                DrillThroughChartStateBuilder.Create(queryParams, result, viewModel.DisplayOptions, viewModel.SelectedOption)
                .BuildChartState();
                return new DrillThroughChartModel()
                {
                    Series = result,
                    State = state
                };
            }
        }

              
        
        /// <summary>
        /// Lists the publishers for the current tenant. searchText is not sent; the request carries
        /// only the tenant ID.
        /// </summary>
        public IEnumerable<FeatureUsageSummaryPublisherListModel> SearchPublishers(string searchText)
        {
            var paramObj = new FeatureParamObject()
            {
                TenantID = CurrentTenantUID
            };

            var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/publisher", paramObj);

            var objectList = JsonConvert.DeserializeObject<List<FeatureUsageSummaryPublisherListModel>>(response);

            objectList.ForEach(x => 
            {
                // The ID is "Publisher|VendorDaemon". A publisher p1 with daemon vd1 gets
                // "p1|vd1", which GetVendorDaemonParamObjects and BuildVendoDaemonList later split
                // at '|'.
                x.PublisherID = String.Format("{0}|{1}", x.Publisher, x.VendorDaemon);
            });
            return objectList;
        }

        public IEnumerable<FeatureUsageSummaryLicenseServerListModel> SearchLicenseServers(string searchText, StringKeyValueSetCollection searchParam)
        {
            // Limits the license server list to the chosen publishers, passed as parsed
            // publisher/vendor pairs.
            var paramObj = new LicenseServerParamObject()
            {
                TenantID = CurrentTenantUID,
                VendorDaemonList = GetVendorDaemonParamObjects(searchParam)
            };

            var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/licenseServer", paramObj);

            var objectList = JsonConvert.DeserializeObject<List<FeatureUsageSummaryLicenseServerListModel>>(response);
            
            objectList.ForEach(x => 
            { 
                // The ID is "LicenseServer|VendorDaemon". This is the form that SearchFeatures
                // receives back as keys and splits into server and vendor.
                x.LicenseServerID = String.Format("{0}|{1}", x.LicenseServer, x.VendorDaemon);
            });
            return objectList;
        }

        public IEnumerable<FeatureUsageSummaryFeatureListModel> SearchFeatures(string searchText, string searchParam)
        {
            // searchParam arrives as a JSON array of key/value pairs. Each key has the
            // "server|vendor" form made in SearchLicenseServers.
            var searchParamObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportStringKeyValue>>(searchParam);

            var paramObj = new FeatureParamObject()
            {
                TenantID = CurrentTenantUID,
                VdlsList = GetVendorDaemonLicenseServerParamObjects(searchParamObj)
            };

            var response = GetUASResponse("/uas/servlet/FeatureUsageReportServlet/api/v1/feature", paramObj);

            var objectList = JsonConvert.DeserializeObject<List<FeatureUsageSummaryFeatureListModel>>(response);
            
            objectList.ForEach(x => 
            { 
                // The feature ID puts the daemon first ("VendorDaemon|Feature"), the reverse of
                // the order used in the two IDs above.
                x.FeatureID = String.Format("{0}|{1}", x.VendorDaemon, x.Feature);
            });
            return objectList;
        }


        #endregion

        #region Private method

        /// <summary>
        /// Returns the data server base URL. The first non-empty source wins: app setting, then
        /// tenant setting, then server setting.
        /// </summary>
        private string GetDataServerUrl()
        {
            string dataServerUrl = null;

            // Priority 1: app.config
            dataServerUrl = ConfigurationManager.AppSettings["FNMEADataServerURL"];

            // Priority 2: Tenant setting
            if (string.IsNullOrEmpty(dataServerUrl))
            {
                // Both database lookups use FNMEADataServerUrlSettingId. The same key is read from
                // the tenant settings and from the server settings.
                var tenantSetting = Session.GetObjectByKey<ComplianceTenantSetting>(FNMEADataServerUrlSettingId);
                if (tenantSetting != null)
                {
                    dataServerUrl = tenantSetting.SettingValue;
                }
            }

            // Priority 3: Server setting
            if (string.IsNullOrEmpty(dataServerUrl))
            {
                var settings = Session.GetObjectByKey<ComplianceSetting>(FNMEADataServerUrlSettingId);
                if (settings != null)
                {
                    dataServerUrl = settings.SettingValue;
                }
            }

            if (string.IsNullOrEmpty(dataServerUrl))
            {
                // The missing URL is logged before the Ensure.ArgumentNotEmpty call, so it is
                // recorded even when that check rejects the empty value.
                log.Error(("The URL for the EvvoDor Manager-EA data server has not been set."));
            }

            Ensure.ArgumentNotEmpty("FNMEADataServerURL", dataServerUrl);
            return dataServerUrl;
        }

        /// <summary>
        /// Sends paramObj as a JSON body and returns the raw response text for the caller to
        /// deserialize.
        /// </summary>
        private string GetUASResponse(string servletStr, object paramObj)
        {
            // The base URL and the servlet path are joined by plain concatenation. The configured
            // URL should therefore have no trailing slash.
            var httpUrl = GetDataServerUrl() + servletStr;

            WebRequest request = HttpWebRequest.Create(httpUrl);
            request.Method = "POST";
            byte[] byteArray = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(paramObj));
            // The body is JSON even though the declared content type is the form-urlencoded one.
            // The content length is the UTF-8 byte count, not the character count.
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = byteArray.Length;

            // The request body must be written and the stream closed before GetResponse is called.
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            // Error statuses from the server surface here as exceptions and propagate to the
            // caller.
            WebResponse response = request.GetResponse();
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Wraps a fetch callback in a snapshot manager resolved from the MVC dependency resolver.
        /// The manager's GetReportResults decides whether to run the callback or return a stored
        /// result.
        /// </summary>
        private IEnumerable<TModel> GetFNMEAReportResults<TParams, TModel>(int reportId, TParams queryParams,
            bool forceGenerate, Func<IEnumerable<TModel>> reportDataCallback)
        {
            var snapshotManager = DependencyResolver.Current.GetService<ReportExternalSnapshotManager<TModel>.Factory>().Invoke(reportDataCallback);
            // The manager returns untyped results, so Cast restores TModel. The literal arguments
            // are passed unchanged for every report in this class.
            return snapshotManager.GetReportResults(reportId, queryParams, forceGenerate, false, true, null, null, typeof(TModel)).Cast<TModel>();            
        }

        private int GetReportIdFromSystemId(int systemId)
        {
            // Takes the ID of the first saved search that has the given system ID. First throws if
            // there is none.
            return DatabaseLayer.ComplianceSavedSearch.GetAllBySystemID(systemId).First().ComplianceSavedSearchID;            
        }
          
        /// <summary>
        /// Splits each "server|vendor" key into a license server and a vendor. A null input gives
        /// null, and a key without '|' makes keys[1] throw.
        /// </summary>
        private static List<VendorDaemonLicenseServer> GetVendorDaemonLicenseServerParamObjects(List<ReportStringKeyValue> searchParams)
        {
            if (null == searchParams)
            {
                return null;
            }
            return searchParams.Select(
                (x) => 
                    {
                        var keys = x.Key.Split('|');
                        return new VendorDaemonLicenseServer()
                            {
                                LicenseServer = keys[0],
                                Vendor = keys[1]
                            };
                    }).ToList();
        }

        /// <summary>
        /// Turns publisher picker keys into publisher/vendor pairs for the license server search.
        /// </summary>
        private static List<PublisherVendorDaemon> GetVendorDaemonParamObjects(StringKeyValueSetCollection searchParams)
        {
            if (null == searchParams)
            {
                return null;
            }
            return searchParams.Select(
                (x) =>
                {
                    var key = x.Key;
                    // A leading '|' means there is no publisher part. "|vd1" gives only Vendor
                    // "vd1", while "p1|vd1" gives Publisher "p1" and Vendor "vd1".
                    if (key.StartsWith("|"))
                    {
                        return new PublisherVendorDaemon()
                        {
                            Vendor = key.Substring(1)
                        };
                    }
                    else
                    {
                        var keys = key.Split('|');
                        return new PublisherVendorDaemon()
                        {
                            Publisher = keys[0],
                            Vendor = keys[1]
                        };
                    }
                }).ToList();
        }

        /// <summary>
        /// Keeps only the vendor daemon part of each publisher key. "|vd1" and "p1|vd1" both become
        /// "vd1", and a null collection gives null.
        /// </summary>
        private static List<string> BuildVendoDaemonList(StringKeyValueSetCollection publishers)
        {
            if (null == publishers)
            {
                return null;
            }
            return publishers.Select(
                                     (p) =>
                                     {
                                         if (p.Key.StartsWith("|"))
                                         {
                                             return p.Key.Substring(1);
                                         }
                                         else
                                         {
                                             return p.Key.Split('|')[1];
                                         }
                                     }).ToList();
        }


        private static List<string> BuildLicenseServerList(StringKeyValueSetCollection servers)
        {
            if (null == servers)
            {
                return null;
            }
            return servers.Select(
                (x) =>
                {
                    // Only the Value of each selection is sent, not its Key.
                    return x.Value;
                } ).ToList();
        }

        /// <summary>
        /// Builds the feature list.
        /// </summary>
        /// <param name="features">The features.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        private static List<string> BuildFeatureList(StringKeyValueSetCollection features)
        {
            if (null == features)
            {
                return null;
            }
            return features.Select(
                (x) =>
                {
                    // Like BuildLicenseServerList, this sends each selection's Value and returns
                    // null for a null collection.
                    return x.Value;
                }).ToList();
        }

        /// <summary>
        /// Builds the request body for the feature usage summary. Enum-like options are sent as
        /// their string names.
        /// </summary>
        private FeatureUsageParamObject BuildFeatureUsageSummaryReportParams(FeatureUsageSummaryParams queryParams)
        {
            return new FeatureUsageParamObject()
            {
                TenantID = CurrentTenantUID,
                Publisher = BuildVendoDaemonList(queryParams.Publisher),
                LicenseServer = BuildLicenseServerList(queryParams.LicenseServer),
                Feature = BuildFeatureList(queryParams.Feature),
                DescribeFeature = queryParams.DescribeFeature.ToString(),
                Breakdown = (null != queryParams.BreakdownBy) && (queryParams.BreakdownBy.Count() > 0) ? queryParams.BreakdownBy[0] : null,
                Period = queryParams.Period.Option.Equals("Custom") ? queryParams.Period.ToString("dd/MM/yyyy") : queryParams.Period.Option,
                SummaryPeriod = queryParams.SummaryPeriod.ToString(),
                OrgBreakdown = queryParams.OrgBreakdownBy.ToString(),
                ShowZeroUsage = queryParams.ShowZeroUsage,
                ShowDenial = queryParams.ShowDenial
            };
        }

        /// <summary>
        /// Builds the peak usage/denial request body. Only one feature, the selection's Value, is
        /// sent.
        /// </summary>
        private PeakUsageDenialParamObject BuildPeakUsageDenialyReportParams(PeakUsageDenialParams queryParams)
        {
            return new PeakUsageDenialParamObject()
            {
                TenantID = CurrentTenantUID,
                Publisher = BuildVendoDaemonList(queryParams.Publisher),
                LicenseServer = BuildLicenseServerList(queryParams.LicenseServer),
                Feature = new List<string>(){queryParams.Feature.Value},
                Period = queryParams.Period.ToString("dd/MM/yyyy")
            };
        }
        #endregion
    }
}
