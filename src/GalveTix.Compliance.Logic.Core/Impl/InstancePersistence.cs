/*
 * Edits Oracle instances through an InstancePropertyAdapter built from a working copy of the
 * stored row, together with lookups: computer name, application, environment and role choices,
 * linked users, and options with their usage flags. Save copies back only the properties named in
 * s_Properties and records each changed one in history. It then applies each user and option entry
 * according to its modify state, and rebuilds the caller's adapter from the stored data. One
 * session and one history writer, created in the constructor, serve every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves Oracle instances with their users and options, and records their history.
    /// </summary>
    public class InstancePersistence
    {
        /// <summary>
        /// These are the only instance columns that Save copies from the adapter's instance and
        /// records in history. Other columns changed on the adapter's instance are not written.
        /// </summary>
        private static readonly string[] s_Properties =
        {
            "InstanceName", "BusinessApplicationName", "InstallationPath", "InstanceEnvironmentID", "InstanceRoleID", "IsLicensable"
        };

        private readonly XpoSession m_Session;
        /// <summary>
        /// Writes history entries under the "Instance" kind, keyed by instance ID.
        /// </summary>
        private readonly ComplianceHistoryWriter m_History;

        public InstancePersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Instance");
        }

        /// <summary>
        /// The properties of the first of the instances, with its users and options.
        /// </summary>
        public InstancePropertyAdapter GetPropertyAdapter(int[] instanceIDs, int instanceTypeID)
        {
            // Only the first ID is loaded; any further IDs in the array are not read here.
            Instance stored = m_Session.GetObjectByKey<Instance>(instanceIDs[0]);
            // An instance of another type fails in the same way as a missing instance.
            if (stored == null || stored.InstanceTypeID != instanceTypeID)
            {
                throw new ArgumentException("There is no instance of type " + instanceTypeID + " with ID " + instanceIDs[0] + ".", "instanceIDs");
            }
            // The adapter works on a copy of the row, so its edits reach the stored row only
            // through Save.
            return Adapter(Copy(stored));
        }

        /// <summary>
        /// Updates the instance with the changes of its users and options.
        /// </summary>
        /// <returns>The instance's ID.</returns>
        public int Save(ref InstancePropertyAdapter adapter)
        {
            Instance stored = m_Session.GetObjectByKey<Instance>(adapter.InstanceID);
            if (stored == null)
            {
                throw new ArgumentException("There is no instance with ID " + adapter.InstanceID + ".", "adapter");
            }
            foreach (string property in s_Properties)
            {
                // Values are compared with object.Equals. A change from null to a value is written
                // and recorded, and equal values are neither written nor recorded.
                object oldValue = stored[property];
                object newValue = adapter.Instance[property];
                if (!Equals(oldValue, newValue))
                {
                    stored[property] = newValue;
                    m_History.Write(stored.InstanceID, "Updated", property, oldValue, newValue);
                }
            }
            // The row is saved before its users and options, which are matched by its InstanceID.
            m_Session.Save(stored);

            foreach (InstanceUserInfo user in adapter.UserList)
            {
                SaveUser(stored.InstanceID, user);
            }
            foreach (InstanceComponentsInfo component in adapter.ComponentList)
            {
                SaveComponent(stored.InstanceID, component);
            }

            // The new adapter is built from the stored rows, so entries marked Added or Deleted do
            // not carry over into the next edit.
            adapter = Adapter(Copy(stored));
            return stored.InstanceID;
        }

        private void SaveUser(int instanceID, InstanceUserInfo user)
        {
            // The existing link row is looked up only for a nonzero LicenseUserID. An entry with
            // ID 0 always gets null here.
            InstanceUser row = m_Session.Query<InstanceUser>().FirstOrDefault(u => u.InstanceID == instanceID && u.LicenseUserID == user.LicenseUserID && user.LicenseUserID != 0);
            // Deleting a user that has no link row does nothing and writes no history.
            if (user.ModifyState == DatabaseObject.ModifyStates.Deleted)
            {
                if (row != null)
                {
                    m_Session.Delete(row);
                    m_History.Write(instanceID, "UserRemoved", "User", UserName(user.LicenseUserID), null);
                }
                return;
            }
            if (user.ModifyState == DatabaseObject.ModifyStates.Added)
            {
                int licenseUserID = user.LicenseUserID;
                // A user given only by name is matched case-insensitively against each licence
                // user's Description, or against its UserName where Description is null. For
                // example, "jsmith" matches a user with no Description and the UserName "JSmith".
                // A new LicenseUser is created where nothing matches.
                if (licenseUserID == 0)
                {
                    // ToList loads every licence user, so the comparison runs in memory with the
                    // ordinal ignore-case rule.
                    LicenseUser licenseUser = m_Session.Query<LicenseUser>().ToList().FirstOrDefault(u => String.Equals(u.Description ?? u.UserName, user.Description, StringComparison.OrdinalIgnoreCase));
                    if (licenseUser == null)
                    {
                        licenseUser = new LicenseUser { UserName = user.Description, Description = user.Description, LicenseUserLogin = user.LicenseUserLogin };
                        m_Session.Save(licenseUser);
                    }
                    licenseUserID = licenseUser.LicenseUserID;
                }
                // An added user that is already linked keeps its existing row instead of getting a
                // second one. The UserAdded history entry is written in either case.
                row = m_Session.Query<InstanceUser>().FirstOrDefault(u => u.InstanceID == instanceID && u.LicenseUserID == licenseUserID)
                    ?? new InstanceUser { InstanceID = instanceID, LicenseUserID = licenseUserID, IsManualUser = true };
                m_History.Write(instanceID, "UserAdded", "User", null, UserName(licenseUserID));
            }
            // An entry that is neither deleted nor added and has no link row, such as one with
            // LicenseUserID 0, is skipped.
            if (row == null)
            {
                return;
            }
            // Every entry that is kept, whatever its state, writes its quantity to the link row.
            row.Quantity = user.Quantity;
            m_Session.Save(row);
        }

        private void SaveComponent(int instanceID, InstanceComponentsInfo component)
        {
            InstanceComponent row = m_Session.Query<InstanceComponent>().FirstOrDefault(c => c.InstanceID == instanceID && c.SoftwareTitleID == component.SoftwareTitleID);
            // Only Updated entries for existing option rows are applied; options are never added
            // or removed here.
            if (row == null || component.ModifyState != DatabaseObject.ModifyStates.Updated)
            {
                return;
            }
            // The Null flag decides whether the override is cleared, whatever UsedOverride holds.
            // For example, IsUsedOverrideNull true with UsedOverride 1 stores null.
            int? usedOverride = component.IsUsedOverrideNull ? (int?)null : component.UsedOverride;
            if (!Equals(row.UsedOverride, usedOverride))
            {
                // Only changes to the override are recorded in history; a change of UsageSource is
                // saved without a history entry.
                m_History.Write(instanceID, "Updated", "OptionUsed", row.UsedOverride, usedOverride);
            }
            row.UsedOverride = usedOverride;
            row.UsageSource = component.IsUsageSourceNull ? null : component.UsageSource;
            m_Session.Save(row);
        }

        private string UserName(int licenseUserID)
        {
            LicenseUser user = m_Session.GetObjectByKey<LicenseUser>(licenseUserID);
            // Description is preferred over UserName, which is the same naming rule that SaveUser
            // uses for matching.
            return user == null ? null : user.Description ?? user.UserName;
        }

        /// <summary>
        /// A working copy of the stored instance, which the edit changes before a save takes it.
        /// </summary>
        private static Instance Copy(Instance instance)
        {
            return RowCopy.Of(instance);
        }

        private InstancePropertyAdapter Adapter(Instance instance)
        {
            int id = instance.InstanceID;
            ComplianceComputer computer = m_Session.GetObjectByKey<ComplianceComputer>(instance.ComplianceComputerID);
            var adapter = new InstancePropertyAdapter(instance)
            {
                ComputerName = computer == null ? null : computer.ComputerName,
                InstanceApplication = instance.SoftwareTitleID == 0 ? null : m_Session.GetObjectByKey<SoftwareTitle>(instance.SoftwareTitleID),
                EnvironmentCollection = m_Session.Query<InstanceEnvironment>().OrderBy(e => e.InstanceEnvironmentID).ToList()
                    .Select(e => new NameIDInfoI18N(e.InstanceEnvironmentID, e.ResourceName, e.DefaultValue)).ToList(),
                RoleCollection = m_Session.Query<InstanceRole>().OrderBy(r => r.InstanceRoleID).ToList()
                    .Select(r => new NameIDInfoI18N(r.InstanceRoleID, r.ResourceName, r.DefaultValue)).ToList()
            };
            // These are the option software titles that have evidence with Used set on this
            // instance; the option list below marks them as used in inventory.
            HashSet<int> used = new HashSet<int>(m_Session.Query<OracleFeatureEvidence>().Where(e => e.InstanceID == id && e.Used).Select(e => e.OptionSoftwareTitleID));
            foreach (InstanceUser user in m_Session.Query<InstanceUser>().Where(u => u.InstanceID == id).ToList())
            {
                LicenseUser licenseUser = m_Session.GetObjectByKey<LicenseUser>(user.LicenseUserID);
                adapter.UserList.Add(new InstanceUserInfo
                {
                    InstanceID = id,
                    LicenseUserID = user.LicenseUserID,
                    LicenseUserLogin = licenseUser == null ? null : licenseUser.LicenseUserLogin,
                    Description = licenseUser == null ? null : licenseUser.Description ?? licenseUser.UserName,
                    Quantity = user.Quantity
                });
            }
            foreach (InstanceComponent component in m_Session.Query<InstanceComponent>().Where(c => c.InstanceID == id).ToList())
            {
                // isUsed follows the override when one is set: 1 counts as used and any other
                // value as unused. Without an override, inventory evidence decides. For example,
                // an override of 0 on an option that has evidence gives "False".
                adapter.ComponentList.Add(new InstanceComponentsInfo
                {
                    InstanceID = id,
                    SoftwareTitleID = component.SoftwareTitleID,
                    UsedInInventory = used.Contains(component.SoftwareTitleID),
                    UsageSource = component.UsageSource,
                    IsUsageSourceNull = component.UsageSource == null,
                    UsedOverride = component.UsedOverride ?? 0,
                    IsUsedOverrideNull = !component.UsedOverride.HasValue,
                    isUsed = (component.UsedOverride.HasValue ? component.UsedOverride.Value == 1 : used.Contains(component.SoftwareTitleID)).ToString()
                });
            }
            return adapter;
        }
    }
}
