/*
 * Fetches the possible values of a report column for a filter and caps how many are returned. The
 * column is chosen by the filter key, and the cap by the limit, both read from the model metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Reports
{
    public class ReportColumnValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IReportsService m_ReportsService;

        public ReportColumnValueRangeLookupStrategy(IReportsService reportsService)
            : base() 
        {
            Ensure.ArgumentNotNull("reportsService", reportsService);
            m_ReportsService = reportsService;
        }
 
        public bool SupportsContextFreeLookup { get { return false; } }
        
        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            int maxValueCount = metadata.GetFilterMaxValueCount();
            // A limit of zero means none was set, so the cap falls back to 100. A limit of 25
            // returns at most the first 25 values.
            if (maxValueCount == 0)
            {
                maxValueCount = 100;
            }
            return m_ReportsService.GetColumnPossibleValues(metadata.GetFilterKey()).Take(maxValueCount).ToList();
        }
    }
}
