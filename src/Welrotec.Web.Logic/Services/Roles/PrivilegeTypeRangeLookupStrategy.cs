using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Data.ViewModels.CognosLicense;
using Welrotec.Web.Logic.Persistence;
using System;

namespace Welrotec.Web.Logic.Services.Roles
{
    /// <summary>
    /// A class that provides the implementation for looking up and generating a value range to be used when rendering
    /// a &lt;select/&gt; drop down list.
    /// </summary>
    public class PrivilegeTypeRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        /// <summary>
        /// The base set of privilege types kept for any resource not named in the switch. Its items
        /// are boxed, so Contains compares them against the object keys with Equals.
        /// </summary>
        static readonly object[] m_CommonPrivilegeTypes = new object[]
        {
            PrivilegeType.View,
            PrivilegeType.Execute,
            PrivilegeType.Create,
            PrivilegeType.Modify,
            PrivilegeType.Delete            
        };

        private IResourceValueRangeLookupStrategy m_ResourceLookup;
        private IRolesService m_RolesService;


        /// <summary>
        /// Creates a new instance of the <see cref="PrivilegeTypeRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="resourceLookup">A <see cref="IResourceValueRangeLookupStrategy"/> instance.</param>
        /// <param name="rolesService">A <see cref="IRolesService"/> instance.</param>
        public PrivilegeTypeRangeLookupStrategy( IResourceValueRangeLookupStrategy resourceLookup, IRolesService rolesService )
        {
            Ensure.ArgumentNotNull( "resourceLookup", resourceLookup );
            Ensure.ArgumentNotNull( "rolesService", rolesService );

            m_ResourceLookup = resourceLookup;
            m_RolesService = rolesService;
        }


        /// <summary>
        /// Gets a value indicating whether to indicate if the resource can perform context-less lookup.
        /// </summary>
        public bool SupportsContextFreeLookup
        {
            // False because the range depends on the parent model's Name, and the parameterless
            // Lookup throws.
            get { return false; }
        }


        /// <summary>
        /// Gets a collection of value range.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Callers must check SupportsContextFreeLookup before calling this overload.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a collection of value range bound to the specified <paramref name="metadata"/>.
        /// </summary>
        /// <returns>An enumeration of value range.</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            var resources = m_ResourceLookup.Lookup( metadata );
            var resource = metadata.GetParentModel();

            // With no parent model, or a parent without a public Name property, the full
            // unfiltered range is returned. The dynamic read below relies on this check.
            if( resource == null || resource.GetType().GetProperty("Name") == null)
            {
                return resources;                
            }

            // A Name that is not a string becomes null and falls to the default branch.
            switch( ((dynamic)resource).Name as string )
            {
                case "CMCompliance":
                    // Leaves View, Create, Modify and Delete.
                    resources = resources.Where( p => m_CommonPrivilegeTypes.Contains( p.Key ) && !object.Equals( p.Key, PrivilegeType.Execute ) ).ToList();
                    break;
                case "CMReporting":
                    resources = resources.Where( p => m_CommonPrivilegeTypes.Contains( p.Key ) && !object.Equals( p.Key, PrivilegeType.Execute ) ).ToList();
                    break;

                case "Cognos":
                    // The Enum cast lets the list be compared against the object keys of the
                    // range.
                    var cognosPrivilegeTypes = new PrivilegeType[] { PrivilegeType.View, PrivilegeType.Connect }.Concat(BusinessReportingPortalAccessRight.SupportedPrivilegeTypes).Cast<Enum>();

                    var filtered = resources.Where(p => cognosPrivilegeTypes.Contains(p.Key));
                    // The license is read once and feeds the labels of every entry.
                    var cognosLicense = m_RolesService.GetCognosLicense();

                    // Connect sorts with key 1, so it comes last. OrderBy is stable, so the other
                    // entries keep their order.
                    resources = filtered
                    .OrderBy(r => object.Equals(r.Key, PrivilegeType.Connect) ? 1 : 0)
                        .Select(r => new KeyValuePair<object, string>(r.Key, string.Format(r.Value, cognosLicense.AnalyticsUserUsage, CognosLicense.ToLimitString(cognosLicense.AnalyticsUserLimit),
                        cognosLicense.AnalyticsExplorerUsage, CognosLicense.ToLimitString(cognosLicense.AnalyticsExplorerLimit),
                        cognosLicense.AdminUsage, CognosLicense.ToLimitString(cognosLicense.AdminLimit))))
                    .ToList();
                break;

                case "CMInvImport":
                    var supportedTypesForImport = new PrivilegeType[]
                                {
                        PrivilegeType.View,
                        PrivilegeType.Modify,
                        PrivilegeType.Delete
                                };

                    // Unlike the other branches, this one unboxes the key as PrivilegeType, so
                    // every key in the range must be a PrivilegeType here.
                    resources = resources.Where(p => supportedTypesForImport.Contains((PrivilegeType)p.Key)).ToList();

                    break;

                default:
                    // Only the common privilege types survive for all other resource names.
                    resources = resources.Where( p => m_CommonPrivilegeTypes.Contains( p.Key ) ).ToList();
                    break;
            }

            return resources;
        }
    }


}
