using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The documents attached to licences; a save of the licence writes the new ones and deletes those marked deleted.
    /// </summary>
    public class LicenseRelatedDocumentsPropertyAdapter : PropertyAdapter
    {
        public LicenseRelatedDocumentsPropertyAdapter(int[] licenseIDs)
            : base(PropertyAdapterEnum.AdapterTypes.LicenseRelatedDocuments)
        {
            LicenseIDs = licenseIDs;
            RelatedDocuments = new DocumentInfoCollection();
        }

        public int[] LicenseIDs { get; private set; }

        public DocumentInfoCollection RelatedDocuments { get; set; }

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
