/*
 * Describes one licence model offered for selection: the bundle it belongs to, with a BundleType
 * from the compliance API, its licence type by ID and name, its purchase program and software
 * assurance.
 */
using GalveTix.Compliance.Logic.Core.API;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseModelSelectionListModel
    {
        public string BundleName { get; set; }

        public BundleType BundleType { get; set; }

        public int LicenseModelID { get; set; }

        public string LicenseModelName { get; set; }

        public string LicenseType { get; set; }

        public int LicenseTypeID { get; set; }

        public string PurchaseProgram { get; set; }

        public string SoftwareAssurance { get; set; }
    }
}
