using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An enterprise group, the base of the models of each kind of group.
    /// </summary>
    public class EnterpriseGroupModel
    {
        [Key]
        public int GroupID { get; set; }

        public int ParentGroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
