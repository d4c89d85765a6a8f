// Stand-in for the product's licence (Welrotec.LicenseManagement): the texts of its assembly.
namespace Welrotec.LicenseManagement.Properties
{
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
