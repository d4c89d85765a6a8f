namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An enterprise group in the tree of the groups that a licence assigns entitlements to.
    /// </summary>
    public class LicensesGroupModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public int TreeLevel { get; set; }

        public int GroupID { get; set; }

        public int GroupTypeID { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// The entitlements that the licence assigns to the group itself.
        /// </summary>
        public int EntitlementCount { get; set; }
    }
}
