/*
 * Builds the license type choices for points rule sets from the static value lookup over
 * SoftwareLicenseType. It keeps only the types that LicenseTypePersistence reports as supported
 * and that are not in the service's unlicensed list, and it relabels key 16. Context-free lookup
 * is supported, and the metadata overload ignores its argument.
 */
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Data.Resources.PointsRuleSets;

namespace Welrotec.Web.Logic.Services.Licenses
{
    public class PointsRuleSetLicenseTypesRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticRangeLookupService;
        private IPointsRulesService m_PointsRulesService;

        public PointsRuleSetLicenseTypesRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup, IPointsRulesService pointsRulesService)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);
            Ensure.ArgumentNotNull("pointsRulesService", pointsRulesService);

            m_StaticRangeLookupService = staticLookup;
            m_PointsRulesService = pointsRulesService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object,string>> Lookup()
        {
            // Fetched once per call, before filtering, and then checked against each entry.
            var unlicensedLicenseType = m_PointsRulesService.GetUnlicensedSoftwareLicenseTypes();

            // Every key is cast to int, so a key of any other type throws. Order is kept. For
            // example, if key 16 passes both filters, its text is replaced with
            // OracleProcessorLicenseTypeName, and every other entry passes through unchanged.
            return m_StaticRangeLookupService.Lookup(typeof(SoftwareLicenseType), null, null).Where(r => LicenseTypePersistence.IsLicenseTypeSupportedForPointsRuleSet((int)r.Key)&& !unlicensedLicenseType.Contains((int)r.Key)).Select(p => ((int)p.Key == 16) ? new KeyValuePair<object, string>(p.Key, PointsRuleSetListModel.OracleProcessorLicenseTypeName) : p).ToList() as IList<KeyValuePair<object, string>>;
        }

        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
