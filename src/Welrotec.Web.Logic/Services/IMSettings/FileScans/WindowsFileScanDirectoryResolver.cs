/*
 * Windows resolver that passes the given include/exclude type, WindowsDirectory.Root and
 * ExcludeDirectoryDefaults.Windows to the shared base resolver.
 */
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    public class WindowsFileScanDirectoryResolver : BaseFileScanDirectoryResolver<WindowsDirectory>
    {
        public WindowsFileScanDirectoryResolver(FileScanDirectoryResolverType resolverType)
            : base(resolverType, WindowsDirectory.Root, ExcludeDirectoryDefaults.Windows)
        {
        }
    }
}
