using System;
using System.Linq;
using System.Collections.Generic;

using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    public class DrillThroughChartStateBuilder
    {
        private IDrillThroughChartParams _queryParams;
        private IEnumerable<MultipleSeriesChartModel> _series;
        private string[] _displayOptions;
        private int _displayOptionIndex;

        /// <summary>
        /// The constructor is protected. Create checks queryParams and series before constructing.
        /// </summary>
        protected DrillThroughChartStateBuilder(IDrillThroughChartParams queryParams
                                    , IEnumerable<MultipleSeriesChartModel> series
                                    , string[] displayOptions
                                    , int displayOptionIndex)
        {
            _queryParams = queryParams;
            _series = series;
            _displayOptions = displayOptions;
            _displayOptionIndex = displayOptionIndex;
        }

        public static DrillThroughChartStateBuilder Create(IDrillThroughChartParams queryParams
                                                            , IEnumerable<MultipleSeriesChartModel> series
                                                            , string[] displayOptions
                                                            , int displayOptionIndex)
        {
            Ensure.NotNull("queryParams", queryParams);
            Ensure.NotNull("series", series);
            return new DrillThroughChartStateBuilder(queryParams, series, displayOptions, displayOptionIndex);
        }

        public DrillThroughChartState BuildChartState()
        {
            // Flatten all of the results into a single collection of SeriesChartModels
            var seriesFlattened = _series.SelectMany(x => x.SeriesData.Select(s => s));

            // Check if all of the data is at the last drill through level
            var isLastLevel = seriesFlattened.All(x => x.IsLastLevel);

            // If the series is empty, All returns true, so isLastLevel is true and
            // ConstructDataPoints, which needs at least one point, is skipped. seriesFlattened is
            // lazy and is enumerated again by each consumer.
            return new DrillThroughChartState()
            {
                // If we're at the last level, don't include data points
                Points = !isLastLevel ? ConstructDataPoints(seriesFlattened) : null,
                // Build bread crumbs that represent a drill through path to data points
                Path = ConstructPath(seriesFlattened, isLastLevel),

                // Display one of the modes (graph, table, map etc)
                DisplayOptions = _displayOptions,
                SelectedOptionIndex = _displayOptionIndex,
            };
        }

        protected string GetFormattedDateString()
        {
            var dateRange = _queryParams.Period;

            if (dateRange == null)
                return string.Empty;

            var result = dateRange.ToString((string)null);

            // Give users a more friendly label for the breadcrumb
            if (dateRange.To != null && dateRange.From != null)
            {
                // Example: 1 March to 31 March spans 30 days in one month and gets a month-year
                // label. 15 March to 20 April spans more than 28 days across two months, matches
                // no branch, and keeps the full range text. A span of one day or less shows the
                // start date's month-day pattern.
                var span = dateRange.To.Value - dateRange.From.Value;

                // One month - drill down was week scale
                if (span.TotalDays >= 28 && dateRange.From.Value.Month == dateRange.To.Value.Month)
                    result = dateRange.From.Value.ToString("Y");  // March 2000
                // One week - drill down was day scale etc.
                else if (span.TotalDays > 1 && span.TotalDays < 28)
                    result = dateRange.ToString("M");
                else if (span.TotalDays <= 1)
                    result = dateRange.From.Value.ToString("M");
            }

            return result;
        }

        protected IEnumerable<KeyValuePair<int, object>> ConstructDataPoints(IEnumerable<SeriesChartModel> series)
        {
            // The series must be non-empty, because First and Last throw otherwise. Example: first
            // point 10:00, last 11:00, 3 points gives delta = 3600 / (2 * 3) = 600, so each point
            // covers ±10 minutes.
            var seriesArray = series.OrderBy(x => x.DataPointDate).ToArray();

            // Work out a delta between data points so a consumer can work out a data point range...
            var delta = (seriesArray.Last().DataPointDate - seriesArray.First().DataPointDate).TotalSeconds / (2 * seriesArray.Count());

            // This iterates the unsorted input, so the output follows the caller's order rather
            // than the sorted array. Each key is the date's hash code.
            return series.Select(p => new KeyValuePair<int, object>(p.DataPointDate.GetHashCode()
                                                            , new { From = p.DataPointDate.AddSeconds(-delta)
                                                                    , To = p.DataPointDate.AddSeconds(delta) }));
        }

        protected IEnumerable<DrillThroughBreadcrumb> ConstructPath(IEnumerable<SeriesChartModel> series, bool isLastLevel)
        {
            var pathStr = _queryParams.Path;
            var result = Conversion.FromJSON<List<DrillThroughBreadcrumb>>(pathStr ?? string.Empty, true);

            // Clean up the old path....
            var currentIdIndex = result.FindIndex(x => x.Key == _queryParams.DataPointKey);
            // Drops every crumb after the current key. Example: 5 crumbs with the key at index 1
            // leaves indexes 0 and 1. If the key is absent, nothing is removed.
            if (currentIdIndex >= 0)
                result.RemoveRange(currentIdIndex + 1, result.Count - (currentIdIndex + 1));

            var range = _queryParams.Period;

            // A crumb is appended only in display option 0 and only when the key is not already on
            // the path, so returning to an earlier crumb never duplicates it. Period must have
            // both From and To set for Ensure to pass.
            if (_queryParams.DisplayOption == 0 && !result.Any(x => x.Key == _queryParams.DataPointKey))
            {
                Ensure.NotNull("dateRange.From", range.From);
                Ensure.NotNull("dateRange.To", range.To);
                // The first crumb is labelled with the full range text. Later crumbs use the
                // shorter label from GetFormattedDateString.
                result.Add(new DrillThroughBreadcrumb()
                {
                    Key = _queryParams.DataPointKey,
                    From = range.From.Value,
                    To = range.To.Value,
                    Label = result.Count > 0 ? GetFormattedDateString() : range.ToString((string)null)
                });
            }

            return result;
        }
    }
}
