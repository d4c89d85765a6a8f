using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A vendor: a publisher or a supplier of software and hardware.
    /// </summary>
    public class Vendor : DatabaseObject
    {
        public Vendor()
        {
        }

        /// <summary>
        /// A vendor given by its ID.
        /// </summary>
        public Vendor(int vendorID)
        {
            // Only the key is set, so the object carries just the vendor's ID and every other
            // property stays null.
            VendorID = vendorID;
        }

        [Key(true)]
        public int VendorID { get; set; }

        public string VendorName { get; set; }

        public string BusinessPhoneNumber { get; set; }

        public string FaxPhoneNumber { get; set; }

        public string Email { get; set; }

        public string Website { get; set; }

        public string AddressStreet { get; set; }

        public string AddressCity { get; set; }

        public string AddressState { get; set; }

        public string AddressCountry { get; set; }

        public string AddressZIP { get; set; }

        public string CreationUser { get; set; }

        /// <summary>
        /// Null where no date was recorded; the same holds for UpdatedDate.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
