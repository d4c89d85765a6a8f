using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;

namespace Welrotec.Web.Logic.Tests
{
    /// <summary>
    /// Makes and renames the vendors of the tests through the vendors service.
    /// </summary>
    internal static class VendorTestData
    {
        /// <summary>
        /// A new vendor of the name, and of the city and country where given, saved through the vendors service.
        /// </summary>
        public static int SaveVendor(string name, string city = null, string country = null)
        {
            var vendors = WebHost.Resolve<ILogic>().Vendors;
            VendorEditModel vendor = vendors.GetEmptyVendorForEdit();
            vendor.Name = name;
            vendor.City = city;
            vendor.Country = country;
            vendors.SaveVendor(vendor);
            // VendorId is read only after the save, which fills in the id of the new vendor.
            return vendor.VendorId;
        }

        /// <summary>
        /// Gives the vendor a new name, saved through the vendors service.
        /// </summary>
        public static void RenameVendor(int vendorID, string name)
        {
            var vendors = WebHost.Resolve<ILogic>().Vendors;
            // Loads the saved vendor, so only the name changes and the other fields are saved as
            // they were.
            VendorEditModel vendor = vendors.GetVendorForEdit(vendorID);
            vendor.Name = name;
            vendors.SaveVendor(vendor);
        }
    }
}
