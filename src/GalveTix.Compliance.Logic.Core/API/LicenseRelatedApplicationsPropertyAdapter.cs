/*
 * Carries the applications linked to a single licence, together with its ID, its type and whether
 * it is multi-edited. These are set once through the constructor.
 */
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The applications that a licence covers; a save of the licence adds those listed and removes those marked Remove.
    /// </summary>
    public class LicenseRelatedApplicationsPropertyAdapter : PropertyAdapter
    {
        public LicenseRelatedApplicationsPropertyAdapter(int licenseID, int licenseTypeID, bool isMultiEdit)
            : base(PropertyAdapterEnum.AdapterTypes.LicenseRelatedApplications)
        {
            LicenseID = licenseID;
            // The licence type is kept in the base class's SubTypeID, not in a property of its
            // own.
            SubTypeID = licenseTypeID;
            IsMultiEdit = isMultiEdit;
            RelatedApplications = new SoftwareTitleLicenseInfoCollection();
        }

        public int LicenseID { get; private set; }

        public bool IsMultiEdit { get; private set; }

        public SoftwareTitleLicenseInfoCollection RelatedApplications { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            // This adapter has no custom properties, so both overrides always return null.
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
