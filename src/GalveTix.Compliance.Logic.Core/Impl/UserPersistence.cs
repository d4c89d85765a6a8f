/*
 * Moves users between stored ComplianceUser rows and UserPropertyAdapter edit objects. Loading
 * copies the stored row and wraps the copy with custom property values, manager, domain, group
 * lookups and choice lists. Saving compares a fixed list of property names between the edited copy
 * and the stored row, copies the differences across, stamps creation and update data, then saves
 * custom values and changed documents and writes history. An edit of several users loads, changes
 * and saves each one separately through an action. Deletion removes or clears the rows that point
 * at a user before deleting the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads, saves and deletes users with their custom property values, and records their history.
    /// </summary>
    public class UserPersistence
    {
        /// <summary>
        /// Save compares and copies only these names through the row indexer, and they are the only
        /// ones that reach per-property history; custom values and documents are saved separately.
        /// </summary>
        private static readonly string[] s_Properties =
        {
            "UserName", "FirstName", "MiddleName", "LastName", "UserSuffixID", "ComplianceUserStatusID", "UserTitleID", "JobTitle",
            "EmployeeNumber", "EmploymentStatusID", "ManagerIDNullable", "SAMAccountName", "ComplianceDomainIDNullable", "Domain",
            "InventoryAgent", "Email", "AlternateEmail", "BusinessPhoneNumber", "FaxPhoneNumber", "MobilePhoneNumber", "Address_Street",
            "Address_City", "Address_State", "Address_ZIP", "Address_Country", "LocationIDNullable", "BusinessUnitIDNullable",
            "CostCenterIDNullable", "CategoryIDNullable"
        };

        /// <summary>
        /// Kept for group lookups and for building the documents persistence during a save.
        /// </summary>
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public UserPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "ComplianceUser");
        }

        /// <summary>
        /// The properties of the user, or those of a new user where the ID is 0.
        /// </summary>
        public UserPropertyAdapter GetPropertyAdapter(int userID)
        {
            // ID 0 gives a fresh, unsaved user whose status is ACTIVE; any other ID must exist, or
            // GetUser throws.
            ComplianceUser user = userID == 0
                ? new ComplianceUser { ComplianceUserStatusID = (int)ComplianceUserStatus.ACTIVE }
                : Copy(GetUser(userID));
            return Adapter(user);
        }

        /// <summary>
        /// The properties of the first of the users, which an edit of them together changes.
        /// </summary>
        public UserPropertyAdapter GetPropertyAdapter(int[] userIDs)
        {
            // First throws on an empty array; only the first user's values are shown.
            return GetPropertyAdapter(userIDs.First());
        }

        /// <summary>
        /// Hands the properties of each of the users to the action.
        /// </summary>
        public void GetPropertyAdapter(Action<UserPropertyAdapter> each, int[] userIDs)
        {
            // Each user is loaded on its own, and an unknown ID throws part way through the loop.
            foreach (int id in userIDs)
            {
                each(GetPropertyAdapter(id));
            }
        }

        /// <summary>
        /// Creates or updates the user of the adapter.
        /// </summary>
        /// <returns>The user's ID.</returns>
        public int Save(ref UserPropertyAdapter adapter)
        {
            return Save(ref adapter, new[] { adapter.IDValue });
        }

        /// <summary>
        /// Creates or updates the user of the adapter, with its custom property values, and records the changes in its history.
        /// </summary>
        /// <returns>The user's ID.</returns>
        public int Save(ref UserPropertyAdapter adapter, int[] userIDs)
        {
            // An adapter ID of 0 means a user is being created.
            bool isNew = adapter.IDValue == 0;
            ComplianceUser stored = isNew ? new ComplianceUser() : GetUser(adapter.IDValue);
            ComplianceUser user = adapter.ComplianceUser;
            // Done before the comparison, so a chosen domain's FlatName replaces the typed Domain
            // text and is saved; if the domain row is missing, the typed text stays.
            if (user.ComplianceDomainIDNullable.HasValue)
            {
                ComplianceDomain domain = m_Session.GetObjectByKey<ComplianceDomain>(user.ComplianceDomainIDNullable.Value);
                user.Domain = domain == null ? user.Domain : domain.FlatName;
            }
            var changes = new List<KeyValuePair<string, object[]>>();
            // For example, a stored FirstName of "Ann" and an edited "Anna" add (FirstName,
            // ["Ann", "Anna"]) and update the stored row; static Equals handles nulls and boxed
            // numbers, so two equal ints count as unchanged.
            foreach (string property in s_Properties)
            {
                object oldValue = stored[property];
                object newValue = user[property];
                if (!Equals(oldValue, newValue))
                {
                    changes.Add(new KeyValuePair<string, object[]>(property, new[] { oldValue, newValue }));
                    stored[property] = newValue;
                }
            }
            // Creation stamps are set only for a new row; update stamps are set on every save,
            // even when no property changed.
            if (isNew)
            {
                stored.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                stored.CreationDate = DateTime.Now;
            }
            stored.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            stored.UpdatedDate = DateTime.Now;
            // Custom values and documents below are keyed by stored.ComplianceUserID, so the row
            // is saved first.
            m_Session.Save(stored);

            CustomPropertyValueRows.Save(m_Session, adapter.ComplianceUserPropertyValueCollection, "ComplianceUserID", stored.ComplianceUserID, "ComplianceUserTypePropertyID");
            // Only document adapters among the modified children are saved here.
            foreach (UserRelatedDocumentsPropertyAdapter documents in adapter.ModifiedChildPropertyAdapters.OfType<UserRelatedDocumentsPropertyAdapter>())
            {
                new UserRelatedDocumentsPersistence(m_DatabaseLayer).SaveRelatedDocuments(documents, stored.ComplianceUserID);
            }

            if (isNew)
            {
                m_History.Write(stored.ComplianceUserID, "Created");
            }
            // A new user gets only the Created record, because the filter yields either all the
            // changes or none.
            foreach (var change in changes.Where(c => !isNew))
            {
                m_History.Write(stored.ComplianceUserID, "Updated", change.Key, change.Value[0], change.Value[1]);
            }
            // The caller's adapter is replaced by a fresh copy of the stored row, so it shows the
            // saved state, including a new ID and any domain text taken from the domain.
            adapter = Adapter(Copy(stored));
            return stored.ComplianceUserID;
        }

        /// <summary>
        /// Updates each of the users: the action takes the changes of the edit into each one's adapter before it is saved.
        /// </summary>
        /// <returns>The ID of the first user.</returns>
        public int Save(Action<UserPropertyAdapter> each, ref UserPropertyAdapter adapter, int[] userIDs)
        {
            // Holds the first non-zero ID saved; for example, IDs [4, 9] return 4.
            int first = 0;
            foreach (int id in userIDs)
            {
                UserPropertyAdapter single = GetPropertyAdapter(id);
                // Each user is reloaded and the action applies the edit to that user's own
                // adapter, so values the edit does not touch stay per user.
                each(single);
                int saved = Save(ref single, new[] { id });
                first = first == 0 ? saved : first;
            }
            return first;
        }

        /// <summary>
        /// Deletes the users with their custom property values, licence allocations and contract responsibilities; the
        /// computers, licences and users that name them as assigned user or manager lose them.
        /// </summary>
        public void ComplianceUserDeleteByUserIDs(params int[] userIDs)
        {
            // IDs with no stored user are skipped.
            foreach (int id in userIDs)
            {
                ComplianceUser user = m_Session.GetObjectByKey<ComplianceUser>(id);
                if (user == null)
                {
                    continue;
                }
                // Dependent rows are cleared before the user row is deleted: custom values,
                // allocations and responsibilities are deleted, while computers and managed users
                // only lose the reference.
                foreach (ComplianceUserPropertyValue value in m_Session.Query<ComplianceUserPropertyValue>().Where(v => v.ComplianceUserID == id).ToList())
                {
                    m_Session.Delete(value);
                }
                foreach (ComplianceComputer computer in m_Session.Query<ComplianceComputer>().Where(c => c.AssignedUserIDNullable == id).ToList())
                {
                    computer.AssignedUserIDNullable = null;
                }
                foreach (SoftwareLicenseAllocation allocation in m_Session.Query<SoftwareLicenseAllocation>().Where(a => a.ComplianceUserIDNullable == id).ToList())
                {
                    m_Session.Delete(allocation);
                }
                foreach (SoftwareLicense license in m_Session.Query<SoftwareLicense>().Where(l => l.ManagerID == id).ToList())
                {
                    // A licence's ManagerID is not nullable here, so 0 stands for no manager,
                    // matching the != 0 check in the query below.
                    license.ManagerID = 0;
                }
                foreach (ComplianceResponsibility responsibility in m_Session.Query<ComplianceResponsibility>().Where(r => r.ComplianceUserID == id).ToList())
                {
                    m_Session.Delete(responsibility);
                }
                foreach (ComplianceUser managed in m_Session.Query<ComplianceUser>().Where(u => u.ManagerIDNullable == id).ToList())
                {
                    managed.ManagerIDNullable = null;
                }
                m_Session.Delete(user);
                // History is written after the delete and keyed by the deleted ID.
                m_History.Write(id, "Deleted");
            }
        }

        /// <summary>
        /// Whether any of the users has resources or responsibilities (computers assigned to them, licences they manage,
        /// licences allocated to them, contracts they are responsible for) that a handover can move.
        /// </summary>
        public bool CountResponsibilitiesAndResourcesByUserIDs(int[] userIDs)
        {
            // Returns true at the first kind of row found, checking the four tables in order;
            // nothing is counted, and licences with ManagerID 0 never match.
            return m_Session.Query<ComplianceComputer>().Any(c => c.AssignedUserIDNullable.HasValue && userIDs.Contains(c.AssignedUserIDNullable.Value))
                || m_Session.Query<SoftwareLicense>().Any(l => l.ManagerID != 0 && userIDs.Contains(l.ManagerID))
                || m_Session.Query<ComplianceResponsibility>().Any(r => userIDs.Contains(r.ComplianceUserID))
                || m_Session.Query<SoftwareLicenseAllocation>().Any(a => a.ComplianceUserIDNullable.HasValue && userIDs.Contains(a.ComplianceUserIDNullable.Value));
        }

        /// <summary>
        /// Throws ArgumentException for a missing user instead of returning null, so loading or
        /// saving an unknown ID fails.
        /// </summary>
        private ComplianceUser GetUser(int userID)
        {
            ComplianceUser user = m_Session.GetObjectByKey<ComplianceUser>(userID);
            if (user == null)
            {
                throw new ArgumentException("There is no user with ID " + userID + ".", "userID");
            }
            return user;
        }

        /// <summary>
        /// A working copy of the stored user, which the edit changes before a save takes it.
        /// </summary>
        private static ComplianceUser Copy(ComplianceUser user)
        {
            // The edit changes this copy, so the stored row stays as it was until Save compares
            // the two.
            return RowCopy.Of(user);
        }

        private UserPropertyAdapter Adapter(ComplianceUser user)
        {
            int id = user.ComplianceUserID;
            var adapter = new UserPropertyAdapter(
                user,
                m_Session.Query<ComplianceUserTypeProperty>().ToList(),
                m_Session.Query<ComplianceUserPropertyValue>().Where(v => id != 0 && v.ComplianceUserID == id).ToList());
            ComplianceUser manager = user.ManagerIDNullable.HasValue ? m_Session.GetObjectByKey<ComplianceUser>(user.ManagerIDNullable.Value) : null;
            // A missing manager row gives an empty UserInfo rather than null.
            adapter.Manager = manager == null ? new UserInfo() : new UserInfo(manager.ComplianceUserID) { UserName = manager.UserName, Domain = manager.Domain };
            // A missing or unset domain gives an empty ComplianceDomain, so the adapter's Domain
            // is never null.
            adapter.Domain = (user.ComplianceDomainIDNullable.HasValue ? m_Session.GetObjectByKey<ComplianceDomain>(user.ComplianceDomainIDNullable.Value) : null) ?? new ComplianceDomain();
            adapter.Location = Group(user.LocationIDNullable);
            adapter.Department = Group(user.BusinessUnitIDNullable);
            adapter.CostCenter = Group(user.CostCenterIDNullable);
            adapter.Category = Group(user.CategoryIDNullable);
            adapter.UserSuffixList = m_Session.Query<UserSuffix>().OrderBy(s => s.UserSuffixID).ToList().Select(s => new KeyValuePair<int, string>(s.UserSuffixID, s.UserSuffixDefaultValue));
            adapter.UserTitleList = m_Session.Query<UserTitle>().OrderBy(t => t.UserTitleID).ToList().Select(t => new KeyValuePair<int, string>(t.UserTitleID, t.UserTitleDefaultValue));
            adapter.EmploymentStatusList = m_Session.Query<EmploymentStatus>().OrderBy(s => s.EmploymentStatusID).ToList().Select(s => new KeyValuePair<int, string>(s.EmploymentStatusID, s.EmploymentStatusDefaultValue));
            // The status choices come from the enum values, with each value's name as its text.
            adapter.UserStatusList = Enum.GetValues(typeof(ComplianceUserStatus)).Cast<ComplianceUserStatus>().Select(s => new KeyValuePair<int, string>((int)s, s.ToString())).ToList();
            return adapter;
        }

        private GroupEx Group(string groupExID)
        {
            // A null or empty ID, or an unknown group, gives a GroupEx(0) placeholder, so the four
            // group properties are never null.
            return (String.IsNullOrEmpty(groupExID) ? null : m_DatabaseLayer.GroupEx.GetByID(groupExID)) ?? new GroupEx(0);
        }
    }
}
