/*
 * Reads stored file-scan policy properties back into an IM settings model, reversing what
 * FileScanPersistence writes. The per-platform property lookup is supplied at construction, and
 * BindToModel fills the inclusion and exclusion settings for Windows, OSX and Unix. For each one,
 * the platform resolver splits the stored flattened string into directories and removes default
 * directories. The scan option for that platform is then derived from the remaining list.
 */
using System.Collections.Generic;
using System.Linq;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public class FileScanRetriever
    {
        private readonly Beacon.Data.PolicySummary _policySummary = new Beacon.Data.PolicySummary();
        /// <summary>
        /// Read on each BindToModel call; the class never changes it.
        /// </summary>
        private readonly PlatformPropertyLookup<PropertyValue> lookup;

        public FileScanRetriever(PlatformPropertyLookup<PropertyValue> lookup)
        {
            this.lookup = lookup;
        }

        /// <summary>
        /// Order matters in each block: the directory lists are assigned first, because each
        /// FileScanOption is computed from the list just stored on the model.
        /// </summary>
        public void BindToModel(IMSettingsModel model)
        {
            // Bind the inclusion rules.
            model.InclusionSettings.WindowsDirectories = GetIncludeDirectories<WindowsDirectory>(lookup.Windows);
            model.InclusionSettings.MacDirectories = GetIncludeDirectories<MacDirectory>(lookup.Osx);
            model.InclusionSettings.UnixDirectories = GetIncludeDirectories<UnixDirectory>(lookup.Unix);

            model.InclusionSettings.WindowsFileScanOption = GetFileScanOptionsFromDirectories(model.InclusionSettings.WindowsDirectories);
            model.InclusionSettings.MacFileScanOption = GetFileScanOptionsFromDirectories(model.InclusionSettings.MacDirectories);
            model.InclusionSettings.UnixFileScanOption = GetFileScanOptionsFromDirectories(model.InclusionSettings.UnixDirectories);

            // Bind the exclusion rules.
            model.ExclusionSettings.WindowsDirectories = GetExcludeDirectories<WindowsDirectory>(lookup.Windows);
            model.ExclusionSettings.MacDirectories = GetExcludeDirectories<MacDirectory>(lookup.Osx);
            model.ExclusionSettings.UnixDirectories = GetExcludeDirectories<UnixDirectory>(lookup.Unix);

            model.ExclusionSettings.WindowsFileScanOption = GetFileScanOptionsFromDirectories(model.ExclusionSettings.WindowsDirectories);
            model.ExclusionSettings.MacFileScanOption = GetFileScanOptionsFromDirectories(model.ExclusionSettings.MacDirectories);
            model.ExclusionSettings.UnixFileScanOption = GetFileScanOptionsFromDirectories(model.ExclusionSettings.UnixDirectories);
        }

        /// <summary>
        /// RemoveDefaultDirectories strips the defaults so the model holds only the remaining
        /// entries; ToList materialises the result to fit the model's list properties.
        /// </summary>
        private List<TPlatformDirectory> GetIncludeDirectories<TPlatformDirectory>(PlatformWithProperties<PropertyValue> properties)
            where TPlatformDirectory : IPlatformDirectory, new()
        {
            var directoriesString = GetIncludeDirectoriesForPlatform(properties);
            
            var factory = new FileScanServiceFactory<TPlatformDirectory>();
            var resolver = factory.GetIncludeDirectoryResolver();
            
            var directoriesList = resolver.ConvertToDirectoryList(directoriesString);
            return resolver.RemoveDefaultDirectories(directoriesList).ToList();
        }

        private List<TPlatformDirectory> GetExcludeDirectories<TPlatformDirectory>(PlatformWithProperties<PropertyValue> properties)
            where TPlatformDirectory : IPlatformDirectory, new()
        {
            var directoriesString = GetExcludeDirectoriesForPlatform(properties);

            var factory = new FileScanServiceFactory<TPlatformDirectory>();
            var resolver = factory.GetExcludeDirectoryResolver();
            
            var directoriesList = resolver.ConvertToDirectoryList(directoriesString);
            return resolver.RemoveDefaultDirectories(directoriesList).ToList();
        }

        /// <summary>
        /// Only the include key is read; the embed-file-content key, which FileScanPersistence
        /// writes with the same value, is not consulted.
        /// </summary>
        private string GetIncludeDirectoriesForPlatform(PlatformWithProperties<PropertyValue> platform)
        {
            var propertyKey = _policySummary.CTrackerIncludeDirectory.UniqueName;
            return GetPropertyValue(platform, propertyKey);
        }

        private string GetExcludeDirectoriesForPlatform(PlatformWithProperties<PropertyValue> platform)
        {
            var propertyKey = _policySummary.CTrackerExcludeDirectory.UniqueName;
            return GetPropertyValue(platform, propertyKey);
        }

        /// <summary>
        /// Matches the property name with an exact string comparison and returns null when nothing
        /// matches; that null is what ConvertToDirectoryList receives for a platform with nothing
        /// stored.
        /// </summary>
        private string GetPropertyValue(PlatformWithProperties<PropertyValue> platform, string key)
        {
            var curProperty = platform.Properties.FirstOrDefault(p => p.Name.Equals(key));
            if (curProperty == null)
                return null;

            return curProperty.Value;
        }
        
        /// <summary>
        /// The option is computed from the list after default directories were removed, not from
        /// the stored string.
        /// </summary>
        private FileScanOption GetFileScanOptionsFromDirectories<TPlatformDirectory>(IEnumerable<TPlatformDirectory> directories)
            where TPlatformDirectory : IPlatformDirectory, new()
        {
            var factory = new FileScanServiceFactory<TPlatformDirectory>();
            var resolver = factory.GetIncludeDirectoryResolver();

            return resolver.ResolveOptionFromDirectoryList(directories);
        }
    }
}
