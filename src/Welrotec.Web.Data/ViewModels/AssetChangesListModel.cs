namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A change that an inventory made to the asset of a computer.
    /// </summary>
    public class AssetChangesListModel : ComplianceHistoryI18N
    {
        public int? ComplianceComputerID { get; set; }

        public bool NeedsApproval { get; set; }
    }
}
