using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.Resources;

namespace Welrotec.Web.Logic.Services.Roles
{
    /// <summary>
    /// Value range lookup strategy built from the roles repository
    /// and only returning available roles.
    /// </summary>
    public class AvailableRolesRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IRolesService m_RolesService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRolesRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="rolesService">Roles service</param>
        public AvailableRolesRangeLookupStrategy(IRolesService rolesService)
        {
            Ensure.ArgumentNotNull("rolesService", rolesService);
            m_RolesService = rolesService;
        }

        /// <summary>
        /// Gets a value indicating whether the strategy supports context free lookups. If this value is <c>true</c>,
        /// the <see cref="Lookup()"/> method will return the values, otherwise the lookup has to be performed
        /// with the <see cref="Lookup(ModelMetadata)"/> method. 
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            get { return true; }
        }

        /// <summary>
        /// Performs a lookup in a context free manner. 
        /// </summary>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Sorted by Name with the default string comparer, so the order follows the current
            // culture. Keys are the boxed RoleID values. ToList runs the query on each call and
            // gives the caller its own list.
            return m_RolesService
                .GetAllRolesList()
                .OrderBy(r => r.Name)
                .Select(r => new KeyValuePair<object, string>(r.RoleID, r.Name))
                .ToList();
        }

        /// <summary>
        /// Performs a lookup taking the current model metadata into account.
        /// </summary>
        /// <param name="metadata">Model metadata</param>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata is ignored, so every field gets the same role list.
            return Lookup();
        }
    }
}
