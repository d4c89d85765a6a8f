using System;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    /// <summary>
    /// Maps a platform directory type to its resolver. Only WindowsDirectory, MacDirectory and
    /// UnixDirectory are supported.
    /// </summary>
    public class FileScanServiceFactory<TPlatformDirectory> where TPlatformDirectory : IPlatformDirectory, new()
    {
        public IFileScanDirectoryResolver<TPlatformDirectory> GetIncludeDirectoryResolver()
        {
            return GetDirectoryResolver(FileScanDirectoryResolverType.Include);
        }

        public IFileScanDirectoryResolver<TPlatformDirectory> GetExcludeDirectoryResolver()
        {
            return GetDirectoryResolver(FileScanDirectoryResolverType.Exclude);
        }

        private IFileScanDirectoryResolver<TPlatformDirectory> GetDirectoryResolver(FileScanDirectoryResolverType resolverType)
        {
            // Matching is on the exact type, so a subclass of a supported directory type falls
            // through to the exception.
            var directoryType = typeof(TPlatformDirectory);

            // Normally we would just be generic / dynamic here, but unfortunately there is not a base class
            // containing the DefaultPath, and the type parameter is itself generic. So we create
            // a map here of directory types to resolver implementations.
            if (directoryType == typeof(WindowsDirectory))
                return (IFileScanDirectoryResolver<TPlatformDirectory>) new WindowsFileScanDirectoryResolver(resolverType);

            if (directoryType == typeof(MacDirectory))
                return (IFileScanDirectoryResolver<TPlatformDirectory>) new MacFileScanDirectoryResolver(resolverType);

            if (directoryType == typeof(UnixDirectory))
                return (IFileScanDirectoryResolver<TPlatformDirectory>) new UnixFileScanDirectoryResolver(resolverType);

            // Any other IPlatformDirectory type throws. The message names both the directory type
            // and the resolver interface.
            var errorString = string.Format(
                "Type {0} does not have {1} implementation.",
                directoryType.FullName,
                typeof (IFileScanDirectoryResolver<TPlatformDirectory>).FullName);
            throw new NotImplementedException(errorString);
        }
    }
}
