using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The value ranges of enums, with the display names that the data resources give their values, and
    /// of the database's static tables (such as the licence purchase types), with their rows' default names.
    /// </summary>
    public class StaticValueRangeLookupStrategy : IStaticValueRangeLookupStrategy
    {
        private readonly IResourceValueRangeLookupStrategy m_ResourceLookup;
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public StaticValueRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup, IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            m_ResourceLookup = resourceLookup;
            m_DatabaseLayer = databaseLayer;
        }

        public IList<KeyValuePair<object, string>> Lookup(Type staticType, Func<object, bool> include = null, IComparer<string> order = null)
        {
            Ensure.ArgumentNotNull("staticType", staticType);
            IEnumerable<KeyValuePair<object, string>> values = (staticType.IsEnum ? m_ResourceLookup.LookupForEnum(staticType) : LookupForTable(staticType))
                .Where(v => include == null || include(v.Key));
            if (order != null)
            {
                values = values.OrderBy(v => v.Value, order);
            }
            return values.ToList();
        }

        /// <summary>
        /// The rows of a static table: each row's key with its default name.
        /// </summary>
        private IEnumerable<KeyValuePair<object, string>> LookupForTable(Type tableType)
        {
            PropertyInfo key = tableType.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));
            PropertyInfo name = tableType.GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string) && p.Name.EndsWith("DefaultValue", StringComparison.Ordinal));
            if (key == null || name == null)
            {
                throw new NotSupportedException("No static value range for " + tableType.FullName + ".");
            }
            return m_DatabaseLayer.GetXpoSession().Query(tableType).Cast<object>().ToList()
                .Select(row => new KeyValuePair<object, string>(key.GetValue(row), (string)name.GetValue(row)))
                .OrderBy(v => v.Key);
        }
    }
}
