namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An enterprise group to which licence entitlements are assigned.
    /// </summary>
    public class LicensesEntitlementGroupModel
    {
        public string TreeKey { get; set; }

        public string TreeName { get; set; }

        public int TreeLevel { get; set; }

        /// <summary>
        /// The entitlements assigned to the group itself.
        /// </summary>
        public int AssignedLocal { get; set; }
    }
}
