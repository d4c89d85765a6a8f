namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A site, or a subnet under its site, in the tree of sites and subnets.
    /// </summary>
    public class SitesSubnetsTreeGridModel
    {
        public string TreeKey { get; set; }

        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }
    }
}
