/*
 * Builds a drop-down value range of publishers from the licenses service's compliance summary,
 * pairing each publisher ID with its name. The metadata overload ignores its argument and returns
 * the same list, so lookup works without context.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Licenses
{
    public class PublisherLookupStrategy : ICustomValueRangeLookupStrategy
    {
        ILicensesService m_LicensesService;

        public PublisherLookupStrategy(ILicensesService licensesService)
        {
            m_LicensesService = licensesService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Distinct compares whole pairs, both ID and name, so repeated summary rows collapse
            // to one entry. An ID that appears with two different names still yields two entries.
            return m_LicensesService.GetPublisherComplianceSummary()
                .Select(publisher => new KeyValuePair<object, string>(publisher.PublisherID, publisher.PublisherName)).Distinct().ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
