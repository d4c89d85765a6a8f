using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services.FNMEA;
using Welrotec.Web.Logic.Services.Reports;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ManagementTests
    {
        [Fact]
        public void TheBreakdownTypeDropDownListsTheFNMEABreakdowns()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var lookup = WebHost.Resolve<FNMEABreakdownTypeValueRangeLookupStrategy>();
                var metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(FeatureUsageSummaryParams));

                var entries = lookup.Lookup(metadata);

                Assert.Contains(entries, e => Equals(e.Key, "userHost") && e.Value == "User host");
                Assert.Contains(entries, e => Equals(e.Key, "featureVersion") && e.Value == "Feature version");
                Assert.Equal(13, entries.Count);
            }
        }

        [Fact]
        public void DrillThroughKeepsThePathUpToThePointDrilledAndGivesEachPointItsRange()
        {
            var january = new DateTime(2014, 1, 1);
            var earlier = new DrillThroughBreadcrumb { Key = 7, From = new DateTime(2010, 1, 1), To = new DateTime(2014, 12, 31), Label = "2010 - 2014" };
            var later = new DrillThroughBreadcrumb { Key = 9, From = january, To = january.AddDays(2), Label = "stale" };
            var queryParams = new DrillThroughSampleParams
            {
                DataPointKey = 42,
                Period = new DateRange { From = january, To = january.AddDays(30) },
                Path = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { earlier, later })
            };
            var series = new[]
            {
                new MultipleSeriesChartModel
                {
                    SeriesName = "Peak Usage",
                    SeriesData = new List<SeriesChartModel>
                    {
                        new SeriesChartModel { DataPointKey = 1, DataPointDate = january, DataPointValue = 5 },
                        new SeriesChartModel { DataPointKey = 2, DataPointDate = january.AddDays(10), DataPointValue = 6 }
                    }
                }
            };

            var state = DrillThroughChartStateBuilder.Create(queryParams, series, new[] { "Days", "Weeks" }, 1).BuildChartState();

            Assert.Equal(new[] { 7, 9, 42 }, state.Path.Select(p => p.Key));
            Assert.Equal(january.ToString("Y"), state.Path.Last().Label);
            Assert.Equal(2, state.Points.Count());
            Assert.Equal(1, state.SelectedOptionIndex);
        }
    }
}
