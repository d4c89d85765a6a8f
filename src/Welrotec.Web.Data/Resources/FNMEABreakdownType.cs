/*
 * Display labels for the breakdown types of the FNMEA report, one static read-only property per
 * type, each returning a fixed English string. The properties take no input and share no state.
 */
namespace Welrotec.Web.Data.Resources
{
    /// <summary>
    /// The texts of the FNMEA report breakdown types.
    /// </summary>
    public static class FNMEABreakdownType
    {
        /// <summary>
        /// Unlike the Pascal-case names of the other text classes, these property names are lower
        /// camel case, so any lookup by name must use the same casing.
        /// </summary>
        public static string expirationDate
        {
            get { return "Expiration date"; }
        }

        public static string hostIdFeatureLine
        {
            get { return "Host ID (feature line)"; }
        }

        public static string group
        {
            get { return "Group"; }
        }

        public static string userDisplayName
        {
            get { return "User display name"; }
        }

        public static string userHost
        {
            get { return "User host"; }
        }

        public static string userIPAddress
        {
            get { return "User IP address"; }
        }

        public static string userPlatform
        {
            get { return "User platform"; }
        }

        public static string userProductVersion
        {
            get { return "User product version"; }
        }

        public static string userProject
        {
            get { return "User project"; }
        }

        public static string checkoutData
        {
            get { return "Checkout data"; }
        }

        public static string vendorString
        {
            get { return "Vendor string"; }
        }

        public static string evvodorLicensingVersion
        {
            get { return "Evvodor licensing version"; }
        }

        /// <summary>
        /// This is the last of the thirteen breakdown labels. A new breakdown type needs its own
        /// property here before it has a label.
        /// </summary>
        public static string featureVersion
        {
            get { return "Feature version"; }
        }
    }
}
