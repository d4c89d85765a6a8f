/*
 * One item of LicenseEditModel's RelatedGroups change list, holding an enterprise group
 * assignment's method, entitlement counts, notes, and the groups transferred from and to.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseEnterpriseAssignmentEditModel
    {
        public int AssignmentMethod { get; set; }

        public int CurrentEntitlementCount { get; set; }

        public int EntitlementCount { get; set; }

        public string Notes { get; set; }

        public int TransferredFromGroup { get; set; }

        public int TransferredToGroup { get; set; }

        public string TreeKey { get; set; }
    }
}
