using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A row of the handover tree of a user: a kind of resource (computers, licences, assets, contracts) or one resource of that kind.
    /// </summary>
    public class UserHandoverTreeListModel
    {
        [Key]
        public string ID { get; set; }

        public string ParentID { get; set; }

        public bool HasChildren { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }
}
