// Stand-in for the FNMEA (EvvoDor Manager for Engineering Applications) usage-analytics data server, which can't
// be had here: a plain HTTP server on 127.0.0.1 answering the POSTs of FNMEAService under
// /uas/servlet/FeatureUsageReportServlet/api/v1/. FNMEAService takes the server's address from the app setting
// FNMEADataServerURL first, so the tests' App.config sets it to http://127.0.0.1:47031, where the tests start this
// listener. It holds usage samples (FNMEAUsageSample, added with AddUsage, as the real server gathers them from the
// licence servers) and computes each answer from the request and those samples of the request's tenant:
// - publisher: the publishers and vendor daemons; licenseServer: the licence servers of the vendor daemons sent;
//   feature: the features of the licence server and vendor daemon pairs sent.
// - featureUsage: the summary rows of a feature usage request: the highest usage of each feature on each licence
//   server in the summary period, by interval, organisation and the breakdown asked for, with the denials when asked.
// - peakUsageDenial: the feature's points over the period, one a day for a period of up to 31 days and one a
//   month for a longer one: the highest usage in the interval, the most licences available and the denials.
// Periods are "dd/MM/yyyy - dd/MM/yyyy" (DateRange.ToString("dd/MM/yyyy")); a named period option, a request it
// can't read or an unknown path is answered 400 or 404 with the reason.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.FNMEA;
using Welrotec.StandIns;

namespace Welrotec.FNMEA
{
    /// <summary>
    /// The HTTP stand-in for the FNMEA usage-analytics data server, one per process.
    /// </summary>
    public static class FNMEADataServer
    {
        private const string c_ApiPath = "/uas/servlet/FeatureUsageReportServlet/api/v1/";

        private static readonly object s_Lock = new object();
        private static readonly List<FNMEAUsageSample> s_Samples = new List<FNMEAUsageSample>();
        private static readonly LocalHttpListener s_Listener = new LocalHttpListener("FNMEADataServer", Answer);

        /// <summary>
        /// Starts answering at the server's address (an http://127.0.0.1:port address), once per process.
        /// </summary>
        public static void EnsureStarted(string serverUrl)
        {
            s_Listener.EnsureStarted(serverUrl, "serverUrl");
        }

        /// <summary>
        /// Adds usage samples to those the server holds.
        /// </summary>
        public static void AddUsage(params FNMEAUsageSample[] samples)
        {
            lock (s_Lock)
            {
                s_Samples.AddRange(samples);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string request = LocalHttpListener.ReadBody(context);
            HttpStatusCode status = HttpStatusCode.OK;
            string body;
            try
            {
                if (context.Request.HttpMethod != "POST" || !path.StartsWith(c_ApiPath, StringComparison.Ordinal))
                {
                    throw new KeyNotFoundException("No API at " + path + ".");
                }
                body = JsonConvert.SerializeObject(Compute(path.Substring(c_ApiPath.Length), request));
            }
            catch (KeyNotFoundException e)
            {
                status = HttpStatusCode.NotFound;
                body = e.Message;
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is ArgumentException)
            {
                status = HttpStatusCode.BadRequest;
                body = e.Message;
            }
            LocalHttpListener.Reply(context, status, "application/json", body);
        }

        /// <summary>
        /// The answer of one API call, from its JSON body and the samples of its tenant.
        /// </summary>
        private static object Compute(string api, string json)
        {
            List<FNMEAUsageSample> samples;
            lock (s_Lock)
            {
                samples = s_Samples.ToList();
            }
            switch (api)
            {
                case "publisher":
                    {
                        var query = Read<FeatureParamObject>(json);
                        return samples.Where(s => s.TenantID == query.TenantID)
                            .Select(s => new { s.Publisher, s.VendorDaemon }).Distinct()
                            .OrderBy(p => p.Publisher).ThenBy(p => p.VendorDaemon)
                            .Select(p => new FeatureUsageSummaryPublisherListModel { Publisher = p.Publisher, VendorDaemon = p.VendorDaemon }).ToList();
                    }
                case "licenseServer":
                    {
                        var query = Read<LicenseServerParamObject>(json);
                        return samples.Where(s => s.TenantID == query.TenantID
                                && (query.VendorDaemonList == null || query.VendorDaemonList.Any(v => v.Vendor == s.VendorDaemon && (v.Publisher == null || v.Publisher == s.Publisher))))
                            .Select(s => new { s.LicenseServer, s.VendorDaemon }).Distinct()
                            .OrderBy(l => l.LicenseServer).ThenBy(l => l.VendorDaemon)
                            .Select(l => new FeatureUsageSummaryLicenseServerListModel { LicenseServer = l.LicenseServer, VendorDaemon = l.VendorDaemon }).ToList();
                    }
                case "feature":
                    {
                        var query = Read<FeatureParamObject>(json);
                        return samples.Where(s => s.TenantID == query.TenantID
                                && (query.VdlsList == null || query.VdlsList.Any(v => v.LicenseServer == s.LicenseServer && v.Vendor == s.VendorDaemon)))
                            .Select(s => new { s.VendorDaemon, s.Feature }).Distinct()
                            .OrderBy(f => f.VendorDaemon).ThenBy(f => f.Feature)
                            .Select(f => new FeatureUsageSummaryFeatureListModel { VendorDaemon = f.VendorDaemon, Feature = f.Feature }).ToList();
                    }
                case "featureUsage":
                    return FeatureUsage(Read<FeatureUsageParamObject>(json), samples);
                case "peakUsageDenial":
                    return PeakUsageDenial(Read<PeakUsageDenialParamObject>(json), samples);
                default:
                    throw new KeyNotFoundException("No API " + api + ".");
            }
        }

        private static T Read<T>(string json)
        {
            T query = JsonConvert.DeserializeObject<T>(json);
            if (query == null)
            {
                throw new FormatException("The request has no body.");
            }
            return query;
        }

        /// <summary>
        /// The samples of the tenant, the vendor daemons, licence servers and features sent (all where a list is not
        /// sent).
        /// </summary>
        private static IEnumerable<FNMEAUsageSample> Select(IEnumerable<FNMEAUsageSample> samples, string tenantID, List<string> vendorDaemons, List<string> licenseServers, List<string> features)
        {
            return samples.Where(s => s.TenantID == tenantID
                && (vendorDaemons == null || vendorDaemons.Contains(s.VendorDaemon))
                && (licenseServers == null || licenseServers.Contains(s.LicenseServer))
                && (features == null || features.Contains(s.Feature)));
        }

        /// <summary>
        /// The first and the last day of a period "dd/MM/yyyy - dd/MM/yyyy".
        /// </summary>
        private static Tuple<DateTime, DateTime> Period(string period)
        {
            string[] dates = (period ?? string.Empty).Split(new[] { " - " }, StringSplitOptions.None);
            if (dates.Length != 2)
            {
                throw new FormatException("The period \"" + period + "\" is not a range of dates.");
            }
            return Tuple.Create(DateTime.ParseExact(dates[0].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                DateTime.ParseExact(dates[1].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The feature usage summary: per feature and licence server (and interval, organisation and breakdown value
        /// where asked), the highest usage in the period and the denials.
        /// </summary>
        private static List<FeatureUsageSummaryModel> FeatureUsage(FeatureUsageParamObject query, List<FNMEAUsageSample> samples)
        {
            Tuple<DateTime, DateTime> period = Period(query.Period);
            FNMEASummaryPeriod interval = (FNMEASummaryPeriod)Enum.Parse(typeof(FNMEASummaryPeriod), query.SummaryPeriod);
            bool byOrg = bool.Parse(query.OrgBreakdown ?? bool.FalseString);
            bool describe = bool.Parse(query.DescribeFeature ?? bool.FalseString);
            if (query.Breakdown != null && !s_BreakdownColumns.ContainsKey(query.Breakdown))
            {
                throw new ArgumentException("No breakdown " + query.Breakdown + ".");
            }
            List<FNMEAUsageSample> chosen = Select(samples, query.TenantID, query.Publisher, query.LicenseServer, query.Feature).ToList();
            var rows = chosen.Where(s => s.Time.Date >= period.Item1 && s.Time.Date <= period.Item2)
                .GroupBy(s => new
                {
                    s.Publisher,
                    s.VendorDaemon,
                    s.LicenseServer,
                    s.Feature,
                    Interval = interval == FNMEASummaryPeriod.None ? null : IntervalName(s.Time, interval),
                    Org = byOrg ? s.Org : null,
                    LicenseKey = describe ? s.LicenseKey : null,
                    Breakdown = query.Breakdown == null ? null : Attribute(s, query.Breakdown)
                })
                .Select(g =>
                {
                    var row = new FeatureUsageSummaryModel
                    {
                        Publisher = g.Key.Publisher,
                        VendorDaemon = g.Key.VendorDaemon,
                        LicenseServer = g.Key.LicenseServer,
                        Feature = g.Key.Feature,
                        PeakUsage = g.Max(s => s.InUse),
                        Denial = query.ShowDenial ? g.Sum(s => s.Denied) : (int?)null,
                        Interval = g.Key.Interval,
                        Org = g.Key.Org,
                        LicenseKey = g.Key.LicenseKey
                    };
                    SetBreakdown(row, query.Breakdown, g.Key.Breakdown);
                    return row;
                })
                .Where(r => query.ShowZeroUsage || r.PeakUsage > 0 || (r.Denial ?? 0) > 0)
                .ToList();
            if (query.ShowZeroUsage)
            {
                // The features chosen that were not used in the period at all.
                rows.AddRange(chosen.Select(s => new { s.Publisher, s.VendorDaemon, s.LicenseServer, s.Feature }).Distinct()
                    .Where(f => !rows.Any(r => r.VendorDaemon == f.VendorDaemon && r.LicenseServer == f.LicenseServer && r.Feature == f.Feature))
                    .Select(f => new FeatureUsageSummaryModel
                    {
                        Publisher = f.Publisher,
                        VendorDaemon = f.VendorDaemon,
                        LicenseServer = f.LicenseServer,
                        Feature = f.Feature,
                        PeakUsage = 0,
                        Denial = query.ShowDenial ? 0 : (int?)null
                    }));
            }
            return rows.OrderBy(r => r.Feature).ThenBy(r => r.LicenseServer).ThenBy(r => r.Interval).ThenBy(r => r.Org).ToList();
        }

        /// <summary>
        /// The peak usage and denial chart of the one feature sent: a point a day for a period of up to 31 days, a
        /// point a month for a longer one, each with the highest usage in it.
        /// </summary>
        private static PeakUsageDenialChartModel PeakUsageDenial(PeakUsageDenialParamObject query, List<FNMEAUsageSample> samples)
        {
            if (query.Feature == null || query.Feature.Count != 1)
            {
                throw new FormatException("The peak usage and denial of one feature is asked for.");
            }
            Tuple<DateTime, DateTime> period = Period(query.Period);
            bool daily = (period.Item2 - period.Item1).TotalDays < 31;
            List<FNMEAUsageSample> chosen = Select(samples, query.TenantID, query.Publisher, query.LicenseServer, query.Feature)
                .Where(s => s.Time.Date >= period.Item1 && s.Time.Date <= period.Item2).ToList();
            var points = new List<PeakUsageDenialPoint>();
            for (DateTime start = daily ? period.Item1 : new DateTime(period.Item1.Year, period.Item1.Month, 1); start <= period.Item2; start = daily ? start.AddDays(1) : start.AddMonths(1))
            {
                DateTime end = daily ? start.AddDays(1) : start.AddMonths(1);
                List<FNMEAUsageSample> inInterval = chosen.Where(s => s.Time >= start && s.Time < end).ToList();
                points.Add(new PeakUsageDenialPoint
                {
                    Name = daily ? start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : start.ToString("MMMM yyyy", CultureInfo.InvariantCulture),
                    Date = start,
                    PeakUsage = inInterval.Select(s => s.InUse).DefaultIfEmpty(0).Max(),
                    Availability = inInterval.Select(s => s.Available).DefaultIfEmpty(0).Max(),
                    Denial = inInterval.Sum(s => s.Denied),
                    IsLastLevel = daily
                });
            }
            return new PeakUsageDenialChartModel { Feature = query.Feature[0], Points = points };
        }

        /// <summary>
        /// The name of the interval (day, week from Monday, month) a time falls in.
        /// </summary>
        private static string IntervalName(DateTime time, FNMEASummaryPeriod interval)
        {
            switch (interval)
            {
                case FNMEASummaryPeriod.Day:
                    return time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case FNMEASummaryPeriod.Week:
                    return time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                default:
                    return time.ToString("yyyy-MM", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The sample's value of a breakdown attribute (null where it has none).
        /// </summary>
        private static string Attribute(FNMEAUsageSample sample, string breakdown)
        {
            string value;
            return sample.Attributes.TryGetValue(breakdown, out value) ? value : null;
        }

        /// <summary>
        /// The summary's column for each breakdown.
        /// </summary>
        private static readonly Dictionary<string, Action<FeatureUsageSummaryModel, string>> s_BreakdownColumns = new Dictionary<string, Action<FeatureUsageSummaryModel, string>>
        {
            { "expirationDate", (r, v) => r.ExpDate = v },
            { "hostIdFeatureLine", (r, v) => r.FeatureHostID = v },
            { "group", (r, v) => r.UserGroup = v },
            { "userDisplayName", (r, v) => r.UserDisplayName = v },
            { "userHost", (r, v) => r.AssetInfo = v },
            { "userIPAddress", (r, v) => r.UserIPAddress = v },
            { "userPlatform", (r, v) => r.UserPlatform = v },
            { "userProductVersion", (r, v) => r.ProductVersion = v },
            { "userProject", (r, v) => r.UserProject = v },
            { "checkoutData", (r, v) => r.VendorDefinedString = v },
            { "vendorString", (r, v) => r.VendorString = v },
            { "evvodorLicensingVersion", (r, v) => r.EvvodorLicensingVersion = v },
            { "featureVersion", (r, v) => r.Version = v },
        };

        private static void SetBreakdown(FeatureUsageSummaryModel row, string breakdown, string value)
        {
            if (breakdown != null)
            {
                s_BreakdownColumns[breakdown](row, value ?? string.Empty);
            }
        }
    }
}
