/*
 * Maps one user row: identity and account fields, name parts, job and employment data, contact
 * details, address, organisational assignments and audit stamps.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user known to the compliance database.
    /// </summary>
    public class ComplianceUser : DatabaseObject
    {
        /// <summary>
        /// Key(true) lets XPO generate the ID when a new user is stored.
        /// </summary>
        [Key(true)]
        public int ComplianceUserID { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public int UserSuffixID { get; set; }

        /// <summary>
        /// Holds the ComplianceUserStatus values 1 to 4 as a plain int; nothing here rejects other
        /// numbers.
        /// </summary>
        public int ComplianceUserStatusID { get; set; }

        public int UserTitleID { get; set; }

        public string JobTitle { get; set; }

        public string EmployeeNumber { get; set; }

        public int EmploymentStatusID { get; set; }

        /// <summary>
        /// Nullable, unlike the other integer IDs such as UserSuffixID, which default to 0 when
        /// unset.
        /// </summary>
        public int? ManagerIDNullable { get; set; }

        public string SAMAccountName { get; set; }

        public int? ComplianceDomainIDNullable { get; set; }

        public string InventoryAgent { get; set; }

        public string Email { get; set; }

        public string AlternateEmail { get; set; }

        public string BusinessPhoneNumber { get; set; }

        public string FaxPhoneNumber { get; set; }

        public string MobilePhoneNumber { get; set; }

        public string Address_Street { get; set; }

        public string Address_City { get; set; }

        public string Address_State { get; set; }

        public string Address_ZIP { get; set; }

        public string Address_Country { get; set; }

        /// <summary>
        /// The GroupExID of the user's location.
        /// </summary>
        public string LocationIDNullable { get; set; }

        /// <summary>
        /// The GroupExID of the user's corporate unit.
        /// </summary>
        public string BusinessUnitIDNullable { get; set; }

        /// <summary>
        /// A string like LocationIDNullable and BusinessUnitIDNullable, despite the ID name; it is
        /// null where no value is stored.
        /// </summary>
        public string CostCenterIDNullable { get; set; }

        public string CategoryIDNullable { get; set; }

        public string CreationUser { get; set; }

        /// <summary>
        /// Nullable here, while Contract's CreationDate and UpdatedDate are not.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime? UpdatedDate { get; set; }
    }
}
