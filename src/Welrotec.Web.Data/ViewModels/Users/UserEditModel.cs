using System;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// A user, as its edit page edits it: names, status, job, manager, account and domain, contact details,
    /// address, enterprise groups, licences allocated to it and documents.
    /// </summary>
    public class UserEditModel : EditModelBase
    {
        public UserEditModel()
        {
            AssociatedLicenses = new ListChanges<string, UserLicensesConsumptionModel>();
            DocumentChanges = new ListChanges<int, DocumentModel>();
            EnterpriseGroups = new UserEditModel_EnterpriseGroups();
            Suffix = new StringWithKey<int>(0);
            ComplianceUserStatus = new StringWithKey<int>(0);
            UserTitle = new StringWithKey<int>(0);
            EmploymentStatus = new StringWithKey<int>(0);
        }

        /// <summary>
        /// A model for editing the users with the keys together.
        /// </summary>
        public UserEditModel(int[] keys)
            : this()
        {
            Ids = keys;
        }

        public int[] Ids { get; set; }

        /// <summary>
        /// Whether the model edits several users together.
        /// </summary>
        public bool IsMultiEdit
        {
            get { return Ids != null && Ids.Length > 1; }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The names of the properties that the edit changed.
        /// </summary>
        public string[] ModifiedProperties { get; set; }

        /// <summary>
        /// Whether the user has resources or responsibilities that a handover can move.
        /// </summary>
        public bool HasResponsibilities { get; set; }

        [Key]
        public int ComplianceUserId { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public StringWithKey<int> Suffix { get; set; }

        public StringWithKey<int> ComplianceUserStatus { get; set; }

        public StringWithKey<int> UserTitle { get; set; }

        public string JobTitle { get; set; }

        public string EmployeeId { get; set; }

        public StringWithKey<int> EmploymentStatus { get; set; }

        public int? ManagerUserId { get; set; }

        public string Manager { get; set; }

        public string AccountName { get; set; }

        public int? DomainId { get; set; }

        public string Domain { get; set; }

        public string LastInventorySource { get; set; }

        /// <summary>
        /// The tab "Contact" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Contact")]
        public LayoutTab Contact { get; set; }

        public string Email { get; set; }

        public string AlternateEmail { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string Mobile { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// The tab "Enterprise groups" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Enterprise groups")]
        public LayoutTab EnterpriseGroupsTab { get; set; }

        public UserEditModel_EnterpriseGroups EnterpriseGroups { get; set; }

        /// <summary>
        /// The tab "Licenses" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Licenses")]
        public LayoutTab Licenses { get; set; }

        /// <summary>
        /// The licences allocated to the user that the edit added and changed.
        /// </summary>
        public ListChanges<string, UserLicensesConsumptionModel> AssociatedLicenses { get; set; }

        /// <summary>
        /// The tab "Documents" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Documents")]
        public LayoutTab Documents { get; set; }

        public ListChanges<int, DocumentModel> DocumentChanges { get; set; }

        /// <summary>
        /// The tab "History" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "History")]
        public LayoutTab History { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }
    }
}
