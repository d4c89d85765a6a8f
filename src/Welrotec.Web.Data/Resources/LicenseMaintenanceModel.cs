/*
 * Labels for the choices of a licence's maintenance type list, each returned as a fixed English
 * string. The None label is the same text as the web core's empty-value None text.
 */
namespace Welrotec.Web.Data.Resources
{
    /// <summary>
    /// The texts of a licence's maintenance.
    /// </summary>
    public static class LicenseMaintenanceModel
    {
        public static string MaintenanceTypeListNone
        {
            get { return "None"; }
        }

        public static string MaintenanceTypeListContract
        {
            get { return "Use contract"; }
        }

        public static string MaintenanceTypeListFixed
        {
            get { return "Fixed quantity"; }
        }

        public static string MaintenanceTypeListUnlimited
        {
            get { return "Unlimited contract"; }
        }
    }
}
