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

        public string Name { get; set; }

        public string PhoneNumber { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Web { get; set; }

        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        public string LastUpdatedBy { get; set; }

        public DateTime? LastUpdatedDate { get; set; }

        public ListChanges<int> VendorAssets { get; set; }

        public ListChanges<int> VendorPurchases { get; set; }

        public ListChanges<int> VendorContracts { get; set; }
    }
}
