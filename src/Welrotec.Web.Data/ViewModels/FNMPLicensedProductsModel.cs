namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The devices and servers that the product's licence lets the product manage, against those that are active.
    /// </summary>
    public class FNMPLicensedProductsModel
    {
        public int DevicesActive { get; set; }

        public long? DevicesLicensed { get; set; }

        public int? DevicesAvailable { get; set; }

        public int ServersActive { get; set; }

        public long? ServersLicensed { get; set; }

        public int? ServersAvailable { get; set; }

        public bool IsServerLicenseTermAvailable { get; set; }
    }
}
