using System;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A vendor on its edit page, with the changes to its related assets, purchases and contracts.
    /// </summary>
    public class VendorEditModel : EditModelBase
    {
        public VendorEditModel()
        {
            VendorAssets = new ListChanges<int>();
            VendorPurchases = new ListChanges<int>();
            VendorContracts = new ListChanges<int>();
        }

        [Key]
        public int VendorId { get; set; }

        /// <summary>
        /// The tab "General" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "General")]
        public LayoutTab General { get; set; }

        public string Name { get; set; }

        public string PhoneNumber { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Web { get; set; }

        /// <summary>
        /// The tab "Address" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Address")]
        public LayoutTab Address { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// The tab "Assets" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Assets")]
        public LayoutTab Assets { get; set; }

        public ListChanges<int> VendorAssets { get; set; }

        /// <summary>
        /// The tab "Purchases" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Purchases")]
        public LayoutTab Purchases { get; set; }

        public ListChanges<int> VendorPurchases { get; set; }

        /// <summary>
        /// The tab "Contracts" of the edit page: the properties below, up to the next tab, are shown on it.
        /// </summary>
        [Display(Name = "Contracts")]
        public LayoutTab Contracts { get; set; }

        public ListChanges<int> VendorContracts { get; set; }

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
