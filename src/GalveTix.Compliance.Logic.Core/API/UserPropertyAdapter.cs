/*
 * Wraps a ComplianceUser row, so most scalar properties read and write straight through to it. The
 * manager and domain setters instead write to separate Manager and Domain objects, which the
 * getters do not read. Beside the row sit lookup lists for suffix, status, title and employment
 * status, and group objects for location, department, cost centre and category. The adapter also
 * carries the pending custom property values and child adapters that a save writes. Custom
 * property lookups go by name through two lists given at construction: first the definitions, then
 * the values matched to a definition by its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a user, as the core logic loads and saves them: the user's row, its manager, domain and
    /// groups, the value ranges of its static properties, and its custom property values. The user's own
    /// properties read and write its row.
    /// </summary>
    public class UserPropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// Custom property definitions for users; their PropertyName is the key for both
        /// GetCustomProperties and GetPropertyValue.
        /// </summary>
        private readonly IList<ComplianceUserTypeProperty> m_CustomProperties;
        /// <summary>
        /// Stored values, each tied to a definition by ComplianceUserTypePropertyID.
        /// </summary>
        private readonly IList<ComplianceUserPropertyValue> m_CustomPropertyValues;

        /// <summary>
        /// The user must not be null, because every row-backed property uses ComplianceUser without
        /// a check. Both lists must also be non-null, because the two lookup methods enumerate
        /// them.
        /// </summary>
        public UserPropertyAdapter(ComplianceUser user, IList<ComplianceUserTypeProperty> customProperties, IList<ComplianceUserPropertyValue> customPropertyValues)
            : base(PropertyAdapterEnum.AdapterTypes.User)
        {
            ComplianceUser = user;
            m_CustomProperties = customProperties;
            m_CustomPropertyValues = customPropertyValues;
            ComplianceUserPropertyValueCollection = new ComplianceUserPropertyValueCollection();
            ModifiedChildPropertyAdapters = new List<PropertyAdapter>();
            ModifiedProperties = new string[0];
            // Manager and Domain start as empty objects so the ManagerID and DomainID setters can
            // assign through them. The DomainID setter writes Domain.ComplianceDomainID and would
            // throw if Domain were null.
            Manager = new UserInfo();
            Domain = new ComplianceDomain();
            Location = new GroupEx(0);
            Department = new GroupEx(0);
            CostCenter = new GroupEx(0);
            Category = new GroupEx(0);
            // Access starts at Edit, and callers may change it through the setter.
            AccessAllowed = PropertyAdapterAccess.Edit;
        }

        /// <summary>
        /// The user's row (a working copy, which a save takes into the stored row).
        /// </summary>
        public ComplianceUser ComplianceUser { get; private set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        /// <summary>
        /// The names of the properties that the edit changed.
        /// </summary>
        public string[] ModifiedProperties { get; set; }

        /// <summary>
        /// The related objects (documents) that the save writes with the user.
        /// </summary>
        public List<PropertyAdapter> ModifiedChildPropertyAdapters { get; set; }

        /// <summary>
        /// The custom property values that a save writes.
        /// </summary>
        public ComplianceUserPropertyValueCollection ComplianceUserPropertyValueCollection { get; set; }

        public UserInfo Manager { get; set; }

        public ComplianceDomain Domain { get; set; }

        public GroupEx Location { get; set; }

        public GroupEx Department { get; set; }

        public GroupEx CostCenter { get; set; }

        public GroupEx Category { get; set; }

        public IEnumerable<KeyValuePair<int, string>> UserSuffixList { get; set; }

        public IEnumerable<KeyValuePair<int, string>> UserStatusList { get; set; }

        public IEnumerable<KeyValuePair<int, string>> UserTitleList { get; set; }

        public IEnumerable<KeyValuePair<int, string>> EmploymentStatusList { get; set; }

        /// <summary>
        /// IDValue and UserID both return the same row ID and have no setter, so the ID changes
        /// only through the row itself.
        /// </summary>
        public int IDValue
        {
            get { return ComplianceUser.ComplianceUserID; }
        }

        public int UserID
        {
            get { return ComplianceUser.ComplianceUserID; }
        }

        public string FirstName
        {
            get { return ComplianceUser.FirstName; }
            set { ComplianceUser.FirstName = value; }
        }

        public string MiddleName
        {
            get { return ComplianceUser.MiddleName; }
            set { ComplianceUser.MiddleName = value; }
        }

        public string LastName
        {
            get { return ComplianceUser.LastName; }
            set { ComplianceUser.LastName = value; }
        }

        public int UserSuffixID
        {
            get { return ComplianceUser.UserSuffixID; }
            set { ComplianceUser.UserSuffixID = value; }
        }

        public int UserStatusID
        {
            get { return ComplianceUser.ComplianceUserStatusID; }
            set { ComplianceUser.ComplianceUserStatusID = value; }
        }

        public int UserTitleID
        {
            get { return ComplianceUser.UserTitleID; }
            set { ComplianceUser.UserTitleID = value; }
        }

        public string JobTitle
        {
            get { return ComplianceUser.JobTitle; }
            set { ComplianceUser.JobTitle = value; }
        }

        public string EmployeeNumber
        {
            get { return ComplianceUser.EmployeeNumber; }
            set { ComplianceUser.EmployeeNumber = value; }
        }

        public int EmploymentStatusID
        {
            get { return ComplianceUser.EmploymentStatusID; }
            set { ComplianceUser.EmploymentStatusID = value; }
        }

        /// <summary>
        /// The manager's user ID (0 where the user has none).
        /// </summary>
        public int ManagerID
        {
            // A null manager ID on the row reads as 0; for example, a row whose ManagerIDNullable
            // is null gives a ManagerID of 0.
            get { return ComplianceUser.ManagerIDNullable ?? 0; }
            // This setter leaves the row untouched and replaces Manager with a new UserInfo for
            // the given ID. Reading ManagerID right after a set therefore still returns the row's
            // value, not the new one.
            set { Manager = new UserInfo(value); }
        }

        public string SAMAccountName
        {
            get { return ComplianceUser.SAMAccountName; }
            set { ComplianceUser.SAMAccountName = value; }
        }

        /// <summary>
        /// The domain's ID (0 where the user has none).
        /// </summary>
        public int DomainID
        {
            // A null domain ID on the row reads as 0.
            get { return ComplianceUser.ComplianceDomainIDNullable ?? 0; }
            // Writes into the existing Domain object, not the row, so the getter keeps returning
            // the row's domain. Domain must be non-null here.
            set { Domain.ComplianceDomainID = value; }
        }

        public string InventoryAgent
        {
            get { return ComplianceUser.InventoryAgent; }
            set { ComplianceUser.InventoryAgent = value; }
        }

        public string Email
        {
            get { return ComplianceUser.Email; }
            set { ComplianceUser.Email = value; }
        }

        public string AlternateEmail
        {
            get { return ComplianceUser.AlternateEmail; }
            set { ComplianceUser.AlternateEmail = value; }
        }

        public string BusinessPhoneNumber
        {
            get { return ComplianceUser.BusinessPhoneNumber; }
            set { ComplianceUser.BusinessPhoneNumber = value; }
        }

        public string FaxPhoneNumber
        {
            get { return ComplianceUser.FaxPhoneNumber; }
            set { ComplianceUser.FaxPhoneNumber = value; }
        }

        public string MobilePhoneNumber
        {
            get { return ComplianceUser.MobilePhoneNumber; }
            set { ComplianceUser.MobilePhoneNumber = value; }
        }

        public string Address_Street
        {
            get { return ComplianceUser.Address_Street; }
            set { ComplianceUser.Address_Street = value; }
        }

        public string Address_City
        {
            get { return ComplianceUser.Address_City; }
            set { ComplianceUser.Address_City = value; }
        }

        public string Address_State
        {
            get { return ComplianceUser.Address_State; }
            set { ComplianceUser.Address_State = value; }
        }

        public string Address_ZIP
        {
            get { return ComplianceUser.Address_ZIP; }
            set { ComplianceUser.Address_ZIP = value; }
        }

        public string Address_Country
        {
            get { return ComplianceUser.Address_Country; }
            set { ComplianceUser.Address_Country = value; }
        }

        /// <summary>
        /// The creation and update audit fields are read-only here and come from the row.
        /// </summary>
        public string CreationUser
        {
            get { return ComplianceUser.CreationUser; }
        }

        public DateTime? CreationDate
        {
            get { return ComplianceUser.CreationDate; }
        }

        public string UpdatedUser
        {
            get { return ComplianceUser.UpdatedUser; }
        }

        public DateTime? UpdatedDate
        {
            get { return ComplianceUser.UpdatedDate; }
        }

        /// <summary>
        /// Maps each custom property name to itself, or returns null when there are no definitions.
        /// ToDictionary throws if two definitions share a name.
        /// </summary>
        public override IDictionary<string, string> GetCustomProperties()
        {
            return m_CustomProperties.Any() ? m_CustomProperties.ToDictionary(p => p.PropertyName, p => p.PropertyName) : null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // Takes the first definition whose name matches exactly, case-sensitive, then the
            // first value with that definition's ID. A missing definition or value gives null; for
            // example, an unknown name returns null without searching the values.
            ComplianceUserTypeProperty property = m_CustomProperties.FirstOrDefault(p => p.PropertyName == propertyName);
            ComplianceUserPropertyValue value = property == null ? null : m_CustomPropertyValues.FirstOrDefault(v => v.ComplianceUserTypePropertyID == property.ComplianceUserTypePropertyID);
            return value == null ? null : value.PropertyValue;
        }
    }
}
