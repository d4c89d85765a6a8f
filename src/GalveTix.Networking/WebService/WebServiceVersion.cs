using System;
using System.Reflection;

namespace GalveTix.Networking.WebService
{
    /// <summary>
    /// The version of the product that a web service or a document it writes belongs to.
    /// </summary>
    public class WebServiceVersion
    {
        private readonly Version m_Version;

        private WebServiceVersion(Version version)
        {
            m_Version = version;
        }

        /// <summary>
        /// The version of the assembly that calls this method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static WebServiceVersion FromCallingAssembly()
        {
            return new WebServiceVersion(Assembly.GetCallingAssembly().GetName().Version);
        }

        public override string ToString()
        {
            return m_Version.ToString();
        }
    }
}
