namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// An entry of a user's history: its creation, the changes of its properties and documents, and its deletion.
    /// </summary>
    public class UserHistoryListModel : ComplianceHistoryI18N
    {
        public int? ComplianceUserID { get; set; }
    }
}
