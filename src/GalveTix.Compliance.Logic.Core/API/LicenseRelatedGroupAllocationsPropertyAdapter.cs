namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The enterprise groups to which licences assign entitlements.
    /// </summary>
    public class LicenseRelatedGroupAllocationsPropertyAdapter
    {
        public LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations GroupAllocations { get; set; } = new LicenseRelatedGroupAllocationsPropertyAdapter_GroupAllocations();
    }
}
