using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The enterprise groups to which licences assign entitlements.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPropertyAdapter : PropertyAdapter
    {
        public LicenseRelatedGroupAllocationsPropertyAdapter(int[] licenseIDs, int licenseTypeID, int groupAllocationTypeID)
            : base(PropertyAdapterEnum.AdapterTypes.LicenseRelatedGroupAllocations)
        {
            LicenseIDs = licenseIDs;
            SubTypeID = licenseTypeID;
            GroupAllocationTypeID = groupAllocationTypeID;
            GroupAllocations = new LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations();
        }

        public int[] LicenseIDs { get; private set; }

        /// <summary>
        /// The kind of enterprise group (location, corporate unit, cost center) to which the licences assign entitlements.
        /// </summary>
        public int GroupAllocationTypeID { get; private set; }

        public LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations GroupAllocations { get; set; }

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
