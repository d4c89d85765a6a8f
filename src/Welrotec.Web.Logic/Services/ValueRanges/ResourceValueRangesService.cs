using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web.Caching;
using System.Web.Mvc;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.ValueRanges
{
    /// <summary>
    /// Resource based value range service
    /// </summary>
    public class ResourceValueRangesService : LogicServiceBase<IResourceValueRangesService>, IResourceValueRangesService
    {
        /// <summary>
        /// Used as the assembly name loaded by the static constructor.
        /// </summary>
        private const string c_DataAssemblyNamespace = "Welrotec.Web.Logic";
        private const string c_DataModelsNamespacePrefix = "Welrotec.Web.Data.ViewModels.";
        private const string c_DataResourceNamespacePrefix = "Welrotec.Web.Data.Resources.";

        private const string c_EnumCacheKeyPrefix = "ResourceValueRangesService_Enum_";
        private const string c_PropertyCacheKeyPrefix = "ResourceValueRangesService_Property_";

        private static readonly ILogger log = LogManager.GetLogger<ResourceValueRangesService>();

        private static readonly Assembly s_DataAssembly;
        private static readonly string[] s_AvailableResources;

        private Cache m_Cache;

        /// <summary>
        /// Initializes static instance of the <see cref="ResourceValueRangesService"/> class.
        /// </summary>
        static ResourceValueRangesService()
        {
            // A failure here makes every later use of the type throw TypeInitializationException.
            s_DataAssembly = Assembly.Load(c_DataAssemblyNamespace);
            // Manifest names lose their ".resources" suffix so they compare equal to the base
            // names passed to ResourceManager, e.g. "A.B.Foo.resources" becomes "A.B.Foo".
            s_AvailableResources = s_DataAssembly.GetManifestResourceNames().Select(r => r.EndsWith(".resources") ? r.Substring(0, r.Length - ".resources".Length) : r).ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceValueRangesService"/> class.
        /// </summary>
        /// <param name="databaseLayer">Database layer</param>
        /// <param name="cache">Cache</param>
        public ResourceValueRangesService(IComplianceDatabaseLayer databaseLayer, Cache cache) : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("cache", cache);
            m_Cache = cache;
        }

        #region IResourceValueRangeLookupStrategy
        /// <summary>
        /// Performs a lookup taking the current model metadata into account.
        /// </summary>
        /// <param name="metadata">Model metadata</param>
        /// <returns>List of available value ranges</returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // Enum models get enum resources. Anything else is looked up by its container type and
            // property name.
            Type modelType = metadata.UnderlyingModelType();
            if (!modelType.IsEnum)
            {
                // Property value range
                return LookupForProperty(metadata.ContainerType, metadata.ModelType, metadata.PropertyName);
            }
            else
            {
                // Enum value range
                return LookupForEnum(modelType);
            }
        }
        #endregion

        #region Lookup methods
        /// <summary>
        /// Performs an enum based resource lookup
        /// </summary>
        /// <param name="enumType">Enum type</param>
        /// <returns>List of resources</returns>
        public IList<KeyValuePair<object, string>> LookupForEnum(Type enumType)
        {
            // Cached globally per enum full name with 3600 as the duration argument, so resource
            // changes show only after the entry expires.
            return m_Cache.Get(c_EnumCacheKeyPrefix + enumType.FullName, () =>
            {
                log.Debug("Looking up resources for enum type {0}", enumType.FullName);

                // Construct resource file name based on model type
                string resourceFileName;
                string modelType = enumType.FullName;
                // Example: "Welrotec.Web.Data.ViewModels.Orders.Status" maps to
                // "Welrotec.Web.Data.Resources.Orders.Status". Other enums map to the data
                // assembly name plus ".Resources.ExtEnum." plus their full name.
                if (modelType.StartsWith(c_DataModelsNamespacePrefix))
                {
                    resourceFileName = c_DataResourceNamespacePrefix + modelType.Substring(c_DataModelsNamespacePrefix.Length);
                }
                else
                {
                    // Enum value ranges from DLL live in a sub-namespace, only for enum resources
                    resourceFileName = s_DataAssembly.GetName().Name + ".Resources.ExtEnum." + enumType.FullName;
                }

                // Peek into resource and build up the value ranges
                IEnumerable<KeyValuePair<string, string>> resources = GetResources(resourceFileName);

                // Build finalized lookup values, performing an outer join between the enum values and known resources.
                // Resources which are not found will be served using the identifier of the enum value surrounded by brackets.
                return
                    enumType.GetEnumValues()
                        .Cast<Enum>()
                        .Select(enumValue => new { enumName = enumValue.ToString(), enumValue })
                        .GroupJoin(
                            resources,
                            a => a.enumName,
                            resourcePair => resourcePair.Key,
                            (a, resourcesJoin) => new { resourcesJoin, enumName = a.enumName, enumValue = a.enumValue })
                        .SelectMany(
                            a => a.resourcesJoin.DefaultIfEmpty(),
                            (a, resourcePair) => new KeyValuePair<object, string>(a.enumValue, resourcePair.Value ?? "[" + a.enumName + "]"))
                        .ToList()
                        .AsReadOnly();
            }, CacheScope.Global, c_EnumCacheKeyPrefix, 3600, false, false);
        }

        /// <summary>
        /// Performs a property based resource lookup
        /// </summary>
        /// <param name="containerType">Container type</param>
        /// <param name="propertyType">Property type</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>List of resources</returns>
        public IList<KeyValuePair<object, string>> LookupForProperty(Type containerType, Type propertyType, string propertyName)
        {
            // Construct resource file name based on model type
            string resourceFileName = containerType.FullName.Replace(".ViewModels.", ".Resources.");

            // Construct resource/model property prefix
            string resourcePrefix = propertyName + '_';

            // Look up cache first
            string propertyCacheKey = c_PropertyCacheKeyPrefix + resourceFileName + '/' + resourcePrefix;
            // Resource names are "PropertyName_Value". The part after the prefix is converted to
            // the property type and becomes the key; for property Status, "Status_2" yields key 2.
            // Keys are sorted, so the converted values must be comparable with each other. Every
            // ".ViewModels." in the container name is rewritten.
            return m_Cache.Get(propertyCacheKey, () =>
            {
                log.Debug("Looking up resources based on model type and a property prefix {0}/{1}", resourceFileName, resourcePrefix);

                // Peek into resource and build up the value ranges
                return GetResources(resourceFileName)

                    // Find all resources which start with the prefix
                    .Where(r => r.Key.StartsWith(resourcePrefix))

                    // Build a list of value pairs from prefix (stripped!) to resource values
                    .Select(r => new KeyValuePair<object, string>(Conversion.ConvertTo(r.Key.Substring(resourcePrefix.Length), propertyType), r.Value))

                    // Order the elements properly
                    .OrderBy(r => r.Key)
                    .ToList()
                    .AsReadOnly();
            }, CacheScope.Global, c_PropertyCacheKeyPrefix, 3600, false, false);
        }

        /// <summary>
        /// Resource manager that can deal with internal resource file names.
        /// </summary>
        private class InnerResourceManager : ResourceManager
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="InnerResourceManager"/> class.
            /// </summary>
            /// <param name="resourceFileName">Resource file name</param>
            /// <param name="dataAssembly">The assembly to work with</param>
            public InnerResourceManager(string resourceFileName, Assembly dataAssembly)
                : base(resourceFileName, dataAssembly)
            { }
            
            /// <summary>
            /// Gets list of resources keys
            /// </summary>
            /// <returns>List of resource keys</returns>
            public IEnumerable<string> GetResourceKeys()
            {
                // Keys come from the neutral-culture set, but values are read through GetString,
                // which uses the current UI culture. Keys missing from the neutral set are never
                // listed, and non-string entries are skipped.
                var culture = ResourceManager.GetNeutralResourcesLanguage(this.MainAssembly);
                var resources = GetResourceSet(culture, true, true);
                return resources.Cast<System.Collections.DictionaryEntry>().Where(r => r.Value is String).Select(r => (string)r.Key);
            }
        }

        /// <summary>
        /// Retrieves the list of resources for a single resource file name, ignoring all the other resources.
        /// </summary>
        /// <param name="resourceFileName">Resource file name</param>
        /// <returns>List of resources or an empty list in case the resource could not be located</returns>
        private IEnumerable<KeyValuePair<string, string>> GetResources(string resourceFileName)
        {
            // Unknown names return an empty list with a warning, so ResourceManager is never asked
            // for a resource that is not in the assembly.
            if (!s_AvailableResources.Any(r => r == resourceFileName))
            {
                log.Warn("No resources available for {0}", resourceFileName);
                return Enumerable.Empty<KeyValuePair<string, string>>();
            }

            var resources = new InnerResourceManager(resourceFileName, s_DataAssembly);
            // Values are read lazily as the result is enumerated. Both callers materialize the
            // result with ToList inside the cache factory.
            return resources.GetResourceKeys().Select(key => new KeyValuePair<string, string>(key, resources.GetString(key)));
        }
        #endregion
    }
}
