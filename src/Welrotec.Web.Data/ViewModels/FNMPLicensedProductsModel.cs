/*
 * Counts active, available and licensed devices and servers; the available and licensed counts are
 * nullable, and the licensed counts are long.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class FNMPLicensedProductsModel
    {
        public int DevicesActive { get; set; }

        public int? DevicesAvailable { get; set; }

        public long? DevicesLicensed { get; set; }

        public bool IsServerLicenseTermAvailable { get; set; }

        public int ServersActive { get; set; }

        public int? ServersAvailable { get; set; }

        public long? ServersLicensed { get; set; }
    }
}
