using System.Reflection;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// The product's version, as the assembly of this layer carries it.
    /// </summary>
    public static class AssemblyInfoHelper
    {
        /// <summary>
        /// The version of the assembly.
        /// </summary>
        public static string GetProductVersion()
        {
            return typeof(AssemblyInfoHelper).Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The informational version of the assembly, else its version.
        /// </summary>
        public static string GetProductAssemblyInformationalVersion()
        {
            var attribute = typeof(AssemblyInfoHelper).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return attribute != null ? attribute.InformationalVersion : GetProductVersion();
        }
    }
}
