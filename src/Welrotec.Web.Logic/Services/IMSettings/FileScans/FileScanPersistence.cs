/*
 * Writes the file-scan settings of an IM settings model into beacon policy properties. Save stores
 * the include directories first, then the exclude directories, for each of Windows, OSX and Unix.
 * Each list goes through a platform resolver from FileScanServiceFactory, which applies the scan
 * option, adds default directories and flattens the list into one string. That string is saved per
 * platform through IBeaconPolicyLogic.SavePerPlatformIMProperties. Last, one global property
 * records whether scanning is enabled on any platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;
using GalveTix.Compliance.Logic.Core.Impl;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public class FileScanPersistence
    {
        private readonly IBeaconPolicyLogic _beaconPolicyLogic;
        /// <summary>
        /// Only the UniqueName of its policy entries is read, and these become the property names.
        /// </summary>
        private readonly Beacon.Data.PolicySummary _policySummary = new Beacon.Data.PolicySummary();

        public FileScanPersistence(IBeaconPolicyLogic beaconPolicyLogic)
        {
            _beaconPolicyLogic = beaconPolicyLogic;
        }

        /// <summary>
        /// Makes three separate saves in a fixed order; the enabled flag comes from
        /// InclusionSettings only, so ExclusionSettings has no effect on it.
        /// </summary>
        public void Save(IMSettingsModel model)
        {
            SaveDirectoryPropertiesForAllPlatforms(model.InclusionSettings, FileScanDirectoryResolverType.Include);
            SaveDirectoryPropertiesForAllPlatforms(model.ExclusionSettings, FileScanDirectoryResolverType.Exclude);
            SaveFileScanningEnabled(model.InclusionSettings);
        }

        /// <summary>
        /// Builds one lookup holding all three platforms, so one include or exclude set is saved in
        /// a single call; the type argument inferred from each directory list selects that
        /// platform's resolver.
        /// </summary>
        private void SaveDirectoryPropertiesForAllPlatforms(FileScanModel model, FileScanDirectoryResolverType resolverType)
        {
            // Construct a list of policies for each platform.
            var lookup = new PlatformPropertyLookup<PropertyValue>();

            // ToList matters here: GetPlatformProperties is an iterator, so none of its resolver
            // work, and no exception for an unsupported type, happens until this list is built.
            lookup.Windows.Properties = GetPlatformProperties(
                model.WindowsDirectories,
                model.WindowsFileScanOption,
                resolverType)
                .ToList();

            lookup.Osx.Properties = GetPlatformProperties(
                model.MacDirectories,
                model.MacFileScanOption,
                resolverType)
                .ToList();

            lookup.Unix.Properties = GetPlatformProperties(
                model.UnixDirectories,
                model.UnixFileScanOption,
                resolverType)
                .ToList();

            // Save the policies.
            _beaconPolicyLogic.SavePerPlatformIMProperties(lookup);
        }

        /// <summary>
        /// Yields one PropertyValue per key from GetPropertyKeys, all carrying the same flattened
        /// string; for Include that is two properties, the include key and the embed-file-content
        /// key, with identical values.
        /// </summary>
        private IEnumerable<PropertyValue> GetPlatformProperties<TPlatformDirectory>(
            IEnumerable<TPlatformDirectory> directories,
            FileScanOption option,
            FileScanDirectoryResolverType resolverType)
            where TPlatformDirectory : IPlatformDirectory, new()
        {
            var resolver = GetResolver<TPlatformDirectory>(resolverType);

            // The option is applied to the user's directories first and the defaults are added to
            // that result, then the whole list is flattened; FileScanRetriever removes the
            // defaults again when reading back.
            directories = resolver.ApplyOption(option, directories);
            directories = resolver.AddDefaultDirectories(directories);

            var flattenedString = resolver.ConvertToFlattenedDirectories(directories);

            var policyKeys = GetPropertyKeys(resolverType);

            foreach (var policyKey in policyKeys)
                yield return new PropertyValue
                {
                    Name = policyKey,
                    Value = flattenedString
                };
        }

        /// <summary>
        /// Any resolver type other than Include or Exclude throws NotImplementedException; a new
        /// enum value would need a case here and in GetPropertyKeys.
        /// </summary>
        private IFileScanDirectoryResolver<TPlatformDirectory> GetResolver<TPlatformDirectory>(
            FileScanDirectoryResolverType resolverType)
            where TPlatformDirectory : IPlatformDirectory, new()
        {
            var factory = new FileScanServiceFactory<TPlatformDirectory>();
            switch (resolverType)
            {
                case FileScanDirectoryResolverType.Include:
                    return factory.GetIncludeDirectoryResolver();
                case FileScanDirectoryResolverType.Exclude:
                    return factory.GetExcludeDirectoryResolver();
                default:
                    throw new NotImplementedException("Only include / exclude resolver types are supported.");
            }
        }

        private List<string> GetPropertyKeys(FileScanDirectoryResolverType resolverType)
        {
            switch (resolverType)
            {
                case FileScanDirectoryResolverType.Include:
                    return new List<string>
                           {
                               _policySummary.CTrackerIncludeDirectory.UniqueName,
                               _policySummary.CTrackerEmbedFileContentDirectory.UniqueName
                           };
                case FileScanDirectoryResolverType.Exclude:
                    return new List<string>
                           {
                               _policySummary.CTrackerExcludeDirectory.UniqueName,
                               _policySummary.CTrackerExcludeEmbedFileContentDirectory.UniqueName
                           };
                default:
                    throw new NotImplementedException("Only include / exclude resolver types are supported.");
            }
        }

        /// <summary>
        /// Stored as one global property rather than per platform, holding the text of a bool, e.g.
        /// "True" when at least one platform has scanning enabled.
        /// </summary>
        private void SaveFileScanningEnabled(FileScanModel model)
        {
            var propertyKey = _policySummary.BRemoteExecutionActionsPerformFileScanInventory.UniqueName;
            var properties = new PropertyValueCollection
                             {
                                 new PropertyValue
                                 {
                                     Name = propertyKey,
                                     Value = model.IsFileScanEnabledForAnyPlatform.ToString()
                                 }
                             };

            _beaconPolicyLogic.SaveGlobalProperties(properties);
        }
    }
}
