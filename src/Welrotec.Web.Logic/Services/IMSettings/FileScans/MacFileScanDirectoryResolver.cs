/*
 * Mac resolver that passes the given include/exclude type, MacDirectory.Root and
 * ExcludeDirectoryDefaults.Mac to the shared base resolver.
 */
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public class MacFileScanDirectoryResolver : BaseFileScanDirectoryResolver<MacDirectory>
    {
        public MacFileScanDirectoryResolver(FileScanDirectoryResolverType resolverType)
            : base(resolverType, MacDirectory.Root, ExcludeDirectoryDefaults.Mac)
        {
        }
    }
}
