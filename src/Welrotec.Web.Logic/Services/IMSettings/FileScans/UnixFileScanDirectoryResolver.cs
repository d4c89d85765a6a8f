/*
 * Unix resolver that passes the given include/exclude type, UnixDirectory.Root and
 * ExcludeDirectoryDefaults.Unix to the shared base resolver.
 */
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public class UnixFileScanDirectoryResolver : BaseFileScanDirectoryResolver<UnixDirectory>
    {
        public UnixFileScanDirectoryResolver(FileScanDirectoryResolverType resolverType)
            : base(resolverType, UnixDirectory.Root, ExcludeDirectoryDefaults.Unix)
        {
        }
    }
}
