/*
 * Supplies a fixed list of thirteen breakdown options for a report filter. Each option pairs a
 * string key with its display label from the FNMEABreakdownType resources. Only the metadata
 * overload of Lookup returns values, and it never reads the metadata, so every call yields the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources;

namespace Welrotec.Web.Logic.Services.Reports
{
    public class FNMEABreakdownTypeValueRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        public FNMEABreakdownTypeValueRangeLookupStrategy()
            : base() { }

        /// <summary>
        /// Reports false, and the parameterless Lookup below matches this by throwing, so only the
        /// metadata overload yields values.
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // Each call builds a new list, so a caller may change the result without affecting
            // later lookups. Entries stay in the order they are added below.
            IList<KeyValuePair<object, string>> returnValue = new List<KeyValuePair<object, string>>();
            // Keys are plain strings, not enum values, so consumers that compare keys must use
            // these exact spellings.
            returnValue.Add(new KeyValuePair<object, string>("expirationDate", FNMEABreakdownType.expirationDate));
            returnValue.Add(new KeyValuePair<object, string>("hostIdFeatureLine", FNMEABreakdownType.hostIdFeatureLine));
            returnValue.Add(new KeyValuePair<object, string>("group", FNMEABreakdownType.group));
            returnValue.Add(new KeyValuePair<object, string>("userDisplayName", FNMEABreakdownType.userDisplayName));
            returnValue.Add(new KeyValuePair<object, string>("userHost", FNMEABreakdownType.userHost));
            returnValue.Add(new KeyValuePair<object, string>("userIPAddress", FNMEABreakdownType.userIPAddress));
            returnValue.Add(new KeyValuePair<object, string>("userPlatform", FNMEABreakdownType.userPlatform));
            returnValue.Add(new KeyValuePair<object, string>("userProductVersion", FNMEABreakdownType.userProductVersion));
            returnValue.Add(new KeyValuePair<object, string>("userProject", FNMEABreakdownType.userProject));
            returnValue.Add(new KeyValuePair<object, string>("checkoutData", FNMEABreakdownType.checkoutData));
            returnValue.Add(new KeyValuePair<object, string>("vendorString", FNMEABreakdownType.vendorString));
            returnValue.Add(new KeyValuePair<object, string>("evvodorLicensingVersion", FNMEABreakdownType.evvodorLicensingVersion));
            returnValue.Add(new KeyValuePair<object, string>("featureVersion", FNMEABreakdownType.featureVersion));
            return returnValue;
        }
    }
}
