using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A contract that a user is responsible for.
    /// </summary>
    public class UserContractsModel
    {
        [Key]
        public int ContractID { get; set; }

        public int? ComplianceUserID { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }
    }
}
