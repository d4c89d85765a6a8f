/*
 * Holds an application's licence list and a flag for whether that list changed, under the
 * ApplicationRelatedLicenses adapter type. It has no custom properties, so both lookup methods
 * return null for any name.
 */
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The licences of an application, in the order in which its installations consume them.
    /// </summary>
    public class SoftwareTitleRelatedLicensesPropertyAdapter : PropertyAdapter
    {
        public SoftwareTitleRelatedLicensesPropertyAdapter(int softwareTitleID, bool isModified)
            : base(PropertyAdapterEnum.AdapterTypes.ApplicationRelatedLicenses)
        {
            SoftwareTitleID = softwareTitleID;
            IsModified = isModified;
            // Starts with an empty collection rather than null, so callers can add licences
            // without a null check.
            RelatedLicenses = new SoftwareTitleLicenseInfoCollection();
        }

        public int SoftwareTitleID { get; set; }

        public bool IsModified { get; set; }

        public SoftwareTitleLicenseInfoCollection RelatedLicenses { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
