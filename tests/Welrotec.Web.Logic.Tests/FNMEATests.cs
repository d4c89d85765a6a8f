/*
 * Tests the licence-usage search and report service against a local data server that each test
 * seeds with its own usage samples. Every test opens an admin request and calls Daemon to post
 * samples under a fresh vendor daemon name. It then passes that name back through IDs of the form
 * publisher|daemon, server|daemon and daemon|feature, so rows from other tests on the same server
 * stay out of its results. Sample times are hours after nine on a fixed Monday, which lets the
 * assertions work out each day's peak, availability and denials by hand.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Welrotec.FNMEA;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.FNMEA;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class FNMEATests
    {
        /// <summary>
        /// Base time for every sample and report period; a week-long period runs from it to six
        /// days later.
        /// </summary>
        private static readonly DateTime s_Monday = new DateTime(2026, 3, 2);

        [Fact]
        public void TheSearchesListThePublishersLicenceServersAndFeaturesOfTheDataServer()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // One solver sample on ls1 and one mesher sample on ls2 share the daemon, giving
                // two licence servers but only mesher on ls2.
                string daemon = Daemon(Solver(0, 3, 4, 0), Usage("ls2", "mesher", 0, 1, 2, 0));
                IFNMEAService fnmea = WebHost.Resolve<ILogic>().FNMEA;

                FeatureUsageSummaryPublisherListModel publisher = fnmea.SearchPublishers(null).Single(p => p.VendorDaemon == daemon);
                // The publisher found is passed back as its ID and name, which narrows the servers
                // to those of this daemon.
                var servers = fnmea.SearchLicenseServers(null, new StringKeyValueSetCollection { new StringKeyValueSet(publisher.PublisherID, publisher.Publisher) }).ToList();
                // Features are searched with a JSON list of key/value pairs; only ls2 is picked,
                // so solver, sampled on ls1 alone, is left out.
                var features = fnmea.SearchFeatures(null, Newtonsoft.Json.JsonConvert.SerializeObject(servers.Where(s => s.LicenseServer == "ls2").Select(s => new ReportStringKeyValue { Key = s.LicenseServerID, Value = s.LicenseServer })));

                Assert.Equal("Acme|" + daemon, publisher.PublisherID);
                Assert.Equal(new[] { "ls1|" + daemon, "ls2|" + daemon }, servers.Select(s => s.LicenseServerID));
                Assert.Equal(new[] { daemon + "|mesher" }, features.Select(f => f.FeatureID));
            }
        }

        [Fact]
        public void TheFeatureUsageSummaryGivesEachFeaturesPeakByTheBreakdownAskedFor()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // hostA has samples on days 0 and 2 (in use 3 and 4, denied 1 and 0), and hostB
                // has one on day 1 (in use 2, denied 2).
                string daemon = Daemon(Solver(0, 3, 4, 1, "hostA"), Solver(1, 2, 4, 2, "hostB"), Solver(2, 4, 4, 0, "hostA"));
                dynamic viewBag = new ExpandoObject();

                var rows = WebHost.Resolve<ILogic>().FNMEA.GetDataForFeatureUsageSummaryReport(new FeatureUsageSummaryParams
                {
                    Publisher = new StringKeyValueSetCollection { new StringKeyValueSet("Acme|" + daemon, "Acme") },
                    Feature = new StringKeyValueSetCollection { new StringKeyValueSet(daemon + "|solver", "solver") },
                    BreakdownBy = new[] { "userHost" },
                    Period = Period(s_Monday, s_Monday.AddDays(6)),
                    ShowDenial = true
                }, false, (object)viewBag, false).ToList();

                // hostA's row shows the higher of its in-use counts, 4, with denial 1, and hostB's
                // shows 2 and 2; rows are sorted as strings so the service's row order doesn't
                // matter.
                Assert.Equal(new[] { "hostA:4:1", "hostB:2:2" }, rows.Select(r => r.AssetInfo + ":" + r.PeakUsage + ":" + r.Denial).OrderBy(r => r));
                // The report sets display flags on the view bag it is handed; no flag for users is
                // added when the breakdown is by host alone.
                Assert.True(viewBag.IsAssetInfoShown);
                Assert.True(viewBag.IsDenialShown);
                Assert.False(((IDictionary<string, object>)viewBag).ContainsKey("IsUserShown"));
            }
        }

        [Fact]
        public void ThePeakUsageAndDenialReportChartsThePeakTheLicencesLeftAndTheDenials()
        {
            using (WebHost.BeginRequest("admin"))
            {
                string daemon = Daemon(Solver(0, 3, 5, 1), Solver(1, 2, 5, 0));
                IFNMEAService fnmea = WebHost.Resolve<ILogic>().FNMEA;

                // The raw data from this call feeds the next, which turns it into chart series.
                var data = fnmea.GetDataForPeakUsageDenialReportData(PeakParams(daemon, s_Monday, s_Monday.AddDays(1)), true, new ExpandoObject(), false);
                var series = fnmea.GetDataForPeakUsageDenialReport(data).ToList();

                Assert.Equal(new[] { "Peak Usage", "Availability", "Denial" }, series.Select(s => s.SeriesName));
                // Availability is licences available minus the peak: 5 - 3 = 2 on the first day
                // and 5 - 2 = 3 on the second.
                Assert.Equal(new[] { "3,2", "2,3", "1,0" }, series.Select(s => String.Join(",", s.SeriesData.Select(p => p.DataPointValue))));
            }
        }

        [Fact]
        public void ThePudChartGivesAPointADayForAShortPeriod()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // Samples fall on days 0 and 2 only, so the middle day of the three-day period has
                // none.
                string daemon = Daemon(Solver(0, 3, 5, 1), Solver(2, 1, 5, 4));

                var series = WebHost.Resolve<ILogic>().FNMEA.GetPudChartData(PeakParams(daemon, s_Monday, s_Monday.AddDays(2)), true).ToList();

                Assert.Equal(new[] { "2026-03-02", "2026-03-03", "2026-03-04" }, series[0].SeriesData.Select(p => p.DataPointName));
                // The empty middle day gives 0 in all three series rather than a missing point;
                // day three's availability is 5 - 1 = 4, with 4 denials.
                Assert.Equal(new[] { "3,0,1", "2,0,4", "1,0,4" }, series.Select(s => String.Join(",", s.SeriesData.Select(p => p.DataPointValue))));
            }
        }

        [Fact]
        public void DrillingIntoAYearOfTheSampleChartGivesItsMonths()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IFNMEAService fnmea = WebHost.Resolve<ILogic>().FNMEA;
                var years = new DrillThroughSampleParams { Path = "[]", Period = new DateRange { From = new DateTime(2010, 1, 1), To = new DateTime(2014, 12, 31) } };
                DrillThroughChartModel top = fnmea.GetSampleDrillThroughChartData(years, true);
                SeriesChartModel year2012 = top.Series.First().SeriesData.Single(p => p.DataPointName == "2012");

                DrillThroughChartModel months = fnmea.GetSampleDrillThroughChartData(new DrillThroughSampleParams
                {
                    DataPointKey = year2012.DataPointKey,
                    Period = new DateRange { From = new DateTime(2012, 1, 1), To = new DateTime(2012, 12, 31) },
                    Path = Newtonsoft.Json.JsonConvert.SerializeObject(top.State.Path)
                }, true);

                Assert.Equal(new[] { "2010", "2011", "2012", "2013", "2014" }, top.Series.First().SeriesData.Select(p => p.DataPointName));
                Assert.Equal(new[] { "January 2012", "February 2012", "March 2012", "April 2012" }, months.Series.First().SeriesData.Select(p => p.DataPointName));
                Assert.Equal(year2012.DataPointKey, months.State.Path.Last().Key);
            }
        }

        [Fact]
        public void APeakIsTheHighestUsageInThePeriod()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // Three samples fall on the first day, at nine, fifteen and twenty-one hours (days
                // 0, 0.25 and 0.5), and one falls on the next day at nine.
                string daemon = Daemon(Solver(0, 2, 9, 0), Solver(0.25, 7, 9, 0), Solver(0.5, 5, 9, 0), Solver(1, 6, 9, 0));

                var series = WebHost.Resolve<ILogic>().FNMEA.GetPudChartData(PeakParams(daemon, s_Monday, s_Monday.AddDays(1)), true).ToList();

                // The first day's peak is the highest of 2, 7 and 5, not the last sample;
                // availability follows the peak, 9 - 7 = 2 and 9 - 6 = 3.
                Assert.Equal(new double[] { 7, 6 }, series[0].SeriesData.Select(p => p.DataPointValue));
                Assert.Equal(new double[] { 2, 3 }, series[1].SeriesData.Select(p => p.DataPointValue));
            }
        }

        /// <summary>
        /// A vendor daemon no other test uses, its usage samples added to the data server (started).
        /// </summary>
        private static string Daemon(params FNMEAUsageSample[] samples)
        {
            // Every test passes through here first, so the server is started before any sample is
            // posted or searched.
            FNMEADataServer.EnsureStarted("http://127.0.0.1:47031");
            // The first eight hex digits of a new GUID make a daemon name unlikely to clash with
            // another test's, which keeps each test's publishers, servers and features apart.
            string daemon = "vd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (FNMEAUsageSample sample in samples)
            {
                // Samples from Solver and Usage leave the daemon unset until here, where all of
                // them get the same one.
                sample.VendorDaemon = daemon;
            }
            FNMEADataServer.AddUsage(samples);
            return daemon;
        }

        /// <summary>
        /// A usage sample of the solver feature on the licence server ls1.
        /// </summary>
        private static FNMEAUsageSample Solver(double days, int inUse, int available, int denied, string host = null)
        {
            return Usage("ls1", "solver", days, inUse, available, denied, host);
        }

        /// <summary>
        /// A usage sample of Acme's feature on the licence server, the days after Monday at nine.
        /// </summary>
        private static FNMEAUsageSample Usage(string server, string feature, double days, int inUse, int available, int denied, string host = null)
        {
            // Time is Monday plus the days plus nine hours, so 0.25 days lands at fifteen hours on
            // Monday and 1 lands at nine on Tuesday.
            var sample = new FNMEAUsageSample
            {
                Publisher = "Acme",
                LicenseServer = server,
                Feature = feature,
                Time = s_Monday.AddDays(days).AddHours(9),
                InUse = inUse,
                Available = available,
                Denied = denied
            };
            // The host is stored only when given, under the attribute name the summary test breaks
            // down by.
            if (host != null)
            {
                sample.Attributes["userHost"] = host;
            }
            return sample;
        }

        private static DateRange Period(DateTime from, DateTime to)
        {
            // Both ends are included in the day charts: a To two days after From gives three
            // points.
            return new DateRange { Option = "Custom", From = from, To = to };
        }

        private static PeakUsageDenialParams PeakParams(string daemon, DateTime from, DateTime to)
        {
            // Builds the same ID forms the search test reads back, publisher|daemon, ls1|daemon
            // and daemon|solver, so the reports see only this test's solver samples on ls1.
            return new PeakUsageDenialParams
            {
                Publisher = new StringKeyValueSetCollection { new StringKeyValueSet("Acme|" + daemon, "Acme") },
                LicenseServer = new StringKeyValueSetCollection { new StringKeyValueSet("ls1|" + daemon, "ls1") },
                Feature = new StringKeyValueSet(daemon + "|solver", "solver"),
                Period = Period(from, to)
            };
        }
    }
}
