using System.Diagnostics;
using System.Reflection;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Reads the product's version from the assembly's attributes.
    /// </summary>
    public static class AssemblyInfoHelper
    {
        /// <summary>
        /// The product version of the logic assembly's file.
        /// </summary>
        public static string GetProductVersion()
        {
            return FileVersionInfo.GetVersionInfo(typeof(AssemblyInfoHelper).Assembly.Location).ProductVersion;
        }

        /// <summary>
        /// The informational version of the logic assembly (its version where it has none).
        /// </summary>
        public static string GetProductAssemblyInformationalVersion()
        {
            Assembly assembly = typeof(AssemblyInfoHelper).Assembly;
            var attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return attribute != null ? attribute.InformationalVersion : assembly.GetName().Version.ToString();
        }
    }
}
