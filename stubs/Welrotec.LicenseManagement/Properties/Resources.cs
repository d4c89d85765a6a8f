// Stand-in for the product's licence (Welrotec.LicenseManagement): its resource strings.
namespace Welrotec.LicenseManagement.Properties
{
    /// <summary>
    /// The licence library's resource strings.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The product's name under a licence for application recognition only.
        /// </summary>
        public static string ProductNameFnmsLite
        {
            get { return "FlexNet Manager Suite Lite"; }
        }
    }
}
