/*
 * Builds key and display-text lists of Oracle database versions and editions. Each strategy reads
 * rows from the IOracleInstanceService passed to its constructor and turns them into pairs. The
 * version and edition strategies key each pair by ID. The Name variants use the name as both key
 * and text, so the value picked is the text itself. All four report context-free support, and
 * their metadata overload ignores the metadata and calls the parameterless Lookup, which asks the
 * service again on each call.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using System.Web.Mvc;
using Welrotec.Web.Logic.Auditing;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
    internal class OracleDBVersionRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IOracleInstanceService m_oracleService;

        public OracleDBVersionRangeLookupStrategy(IOracleInstanceService oracleService)
        {
            // Rejects a null service when the object is built, so later Lookup calls use the field
            // without checking it.
            Ensure.ArgumentNotNull("OracleSerivice", oracleService);
            m_oracleService = oracleService;
        }

        /// <summary>
        /// Always true, so callers can use the parameterless Lookup without any model metadata.
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // The last OrderBy by Key wins, so the list comes out in VersionID order; because LINQ
            // ordering is stable, the earlier name sort only breaks ties between equal IDs. For
            // example, (2, "19c") and (1, "12c") come back as 1 then 2.
            return m_oracleService.GetOracleDbVersions().OrderBy(r => r.VersionName).Select(r => new KeyValuePair<object, string>(r.VersionID, r.VersionName)).OrderBy(x => x.Key).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }

    internal class OracleDBVersionNameRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IOracleInstanceService m_oracleService;

        public OracleDBVersionNameRangeLookupStrategy(IOracleInstanceService oracleService)
        {
            Ensure.ArgumentNotNull("OracleSerivice", oracleService);
            m_oracleService = oracleService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Key and text are both VersionName, so sorting by Key repeats the name order.
            return m_oracleService.GetOracleDbVersions().OrderBy(r => r.VersionName).Select(r => new KeyValuePair<object, string>(r.VersionName, r.VersionName)).OrderBy(x => x.Key).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }

    internal class OracleDBEditionRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IOracleInstanceService m_oracleService;

        public OracleDBEditionRangeLookupStrategy(IOracleInstanceService oracleService)
        {
            Ensure.ArgumentNotNull("OracleSerivice", oracleService);
            m_oracleService = oracleService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // There is no second sort by key, so editions stay in EditionName order with EditionId
            // as the stored key.
            return m_oracleService.GetOracleDBEditions().OrderBy(r => r.EditionName).Select(r => new KeyValuePair<object, string>(r.EditionId, r.EditionName)).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }

    internal class OracleDBEditionNameRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IOracleInstanceService m_oracleService;

        public OracleDBEditionNameRangeLookupStrategy(IOracleInstanceService oracleService)
        {
            Ensure.ArgumentNotNull("OracleSerivice", oracleService);
            m_oracleService = oracleService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each edition name becomes both key and text, in name order; two editions with the
            // same name give two identical entries.
            return m_oracleService.GetOracleDBEditions().OrderBy(r => r.EditionName).Select(r => new KeyValuePair<object, string>(r.EditionName, r.EditionName)).ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }
    }
}
