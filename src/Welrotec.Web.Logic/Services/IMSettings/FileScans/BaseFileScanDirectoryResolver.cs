/*
 * Maps file scan directory settings between three forms: a FileScanOption, a list of platform
 * directories and one semicolon-joined string. ApplyOption turns an option into a list and
 * ResolveOptionFromDirectoryList maps a list back, so an Include resolver's Everything becomes a
 * list holding only the root, which maps back to Everything. For Exclude resolvers,
 * AddDefaultDirectories merges the default excludes in and RemoveDefaultDirectories strips them
 * out again by name. ExcludeDirectoryDefaults holds shared default exclude lists per platform.
 */
using Welrotec.Web.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public abstract class BaseFileScanDirectoryResolver<TPlatformDirectory> : IFileScanDirectoryResolver<TPlatformDirectory> 
        where TPlatformDirectory : IPlatformDirectory, new() {            

        /// <summary>
        /// Joins names with ';' and splits them again; a name that itself contains ';' comes back
        /// as two entries, and "a;;b" splits into three, the middle one with an empty name.
        /// </summary>
        private static class DirectoryHelper {
            private static char separator = ';';

            public static string ToString(IEnumerable<TPlatformDirectory> directories) {
                if(directories == null || directories.Count() == 0) {
                    return string.Empty;
                }
                return string.Join(separator.ToString(), directories.Select(d => d.Name));
            }

            public static List<TPlatformDirectory> FromString(string joinedDirectories) {
                if(string.IsNullOrWhiteSpace(joinedDirectories)) {
                    return new List<TPlatformDirectory>();
                }
                var splitDirectories = joinedDirectories.Split(separator);
                return splitDirectories.Select(x => new TPlatformDirectory() { Name = x }).ToList();
            }
        }

        private readonly FileScanDirectoryResolverType _resolverType;
        /// <summary>
        /// The root and the default exclude list are stored as given, not copied; the root is used
        /// only by Include resolvers and the defaults only by Exclude resolvers.
        /// </summary>
        public BaseFileScanDirectoryResolver(FileScanDirectoryResolverType resolverType, TPlatformDirectory root, List<TPlatformDirectory> defaultExcludes) {
            this._resolverType = resolverType;
            this._root = root;
            this._defaultExcludes = defaultExcludes;
        }


        /// <summary>
        /// Type of resolver from enum definition
        /// </summary>
        public FileScanDirectoryResolverType ResolverType {
            get { return _resolverType; }
        }

        private readonly TPlatformDirectory _root;
        private readonly List<TPlatformDirectory> _defaultExcludes;

        /// <summary>
        /// Applies any logic necessary to the given list of platform directories in order
        /// to resolve them according to the given <see cref="FileScanOption" />.
        /// 
        /// This may be a no-op if the input is exactly as is needed according to the given option.
        /// </summary>
        public IEnumerable<TPlatformDirectory> ApplyOption(FileScanOption option, IEnumerable<TPlatformDirectory> directoryList) {
            // None always yields an empty sequence and Custom passes the input through unchanged,
            // whatever the resolver type; any other case, such as Everything on an Exclude
            // resolver, throws NotImplementedException.
            if(option == FileScanOption.None) {
                return Enumerable.Empty<TPlatformDirectory>();
            }
            if(option == FileScanOption.Custom) {
                return directoryList;
            }
            if(ResolverType == FileScanDirectoryResolverType.Include && option == FileScanOption.Everything) {
                return new List<TPlatformDirectory>() { _root };
            }
            var error = string.Format("{0} option is not implemented for {1} resolver type.", option.ToString(), ResolverType.ToString());
            throw new NotImplementedException(error);
        }

        public FileScanOption ResolveOptionFromDirectoryList(IEnumerable<TPlatformDirectory> directoryList) {
            // A list that is null, empty, or whose entries are all null or have null names counts
            // as None.
            if(directoryList == null || directoryList.Count() == 0 || directoryList.All(dir => dir == null || dir.Name == null)) {
                return FileScanOption.None;
            }
            if(ResolverType == FileScanDirectoryResolverType.Include) {
                // Everything is reported only for a single entry matching the root name ignoring
                // case, so a single "/" with root "/" gives Everything, while "/" plus "/tmp"
                // gives Custom.
                if(directoryList.Count() == 1 && directoryList.ElementAt(0).Name.Equals(_root.Name, StringComparison.OrdinalIgnoreCase)) {
                    return FileScanOption.Everything;
                }
            }
            return FileScanOption.Custom;
        }

        public List<TPlatformDirectory> ConvertToDirectoryList(string flattenedDirectories) {
            return DirectoryHelper.FromString(flattenedDirectories);
        }

        public string ConvertToFlattenedDirectories(IEnumerable<TPlatformDirectory> directoryList) {
            return DirectoryHelper.ToString(directoryList);
        }

        public IEnumerable<TPlatformDirectory> AddDefaultDirectories(IEnumerable<TPlatformDirectory> directoryList) {
            if(ResolverType != FileScanDirectoryResolverType.Exclude) {
                return directoryList.ToList();
            }

            // Names are merged through a HashSet with its default case-sensitive comparison, so
            // duplicates are dropped only when spelled identically; new directory objects carrying
            // just the name are built from the result.
            var paths = new HashSet<string>();
            directoryList.Select(x => x.Name).ToList().ForEach(path => paths.Add(path));
            _defaultExcludes.Select(x => x.Name).ToList().ForEach(path => paths.Add(path));

            var defaultAddedToList = new List<TPlatformDirectory>();
            foreach (var path in paths) {
                var dir = new TPlatformDirectory();
                dir.Name = path;
                defaultAddedToList.Add(dir);
            }
            return defaultAddedToList;
        }

        public IEnumerable<TPlatformDirectory> RemoveDefaultDirectories(IEnumerable<TPlatformDirectory> directoryList) {
            if(ResolverType != FileScanDirectoryResolverType.Exclude) {
                return directoryList;
            }

            // Filtering is lazy and compares names ignoring case, so a default is removed here
            // whatever its casing.
            return directoryList.Where(dir => !_defaultExcludes.Any(x => x.Name.Equals(dir.Name, StringComparison.OrdinalIgnoreCase)));
        }
    }

    /// <summary>
    /// Shared, mutable default exclude lists: Windows starts with one token entry added by the
    /// static constructor, while Mac and Unix start empty.
    /// </summary>
    public static class ExcludeDirectoryDefaults {
        static ExcludeDirectoryDefaults() {
            _windows.Add(new WindowsDirectory("$(WinDirectory)"));
        }

        private static List<WindowsDirectory> _windows = new List<WindowsDirectory>();
        public static List<WindowsDirectory> Windows {
            get { return _windows; }
        }

        private static List<MacDirectory> _mac = new List<MacDirectory>();
        public static List<MacDirectory> Mac {
            get { return _mac; }
        }

        private static List<UnixDirectory> _unix = new List<UnixDirectory>();
        public static List<UnixDirectory> Unix {
            get { return _unix; }
        }
    }
}
