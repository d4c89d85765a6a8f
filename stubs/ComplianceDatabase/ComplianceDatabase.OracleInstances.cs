// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of Oracle instances,
// each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.OracleInstance;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterOracleInstances()
        {
            XpoSession.RegisterView(session => HistoryRows<OracleInstanceHistoryListModel>(session, h => h.ObjectType == "Instance", (row, h) => row.InstanceID = h.ObjectID));
            // dbo.Grid_OracleInstanceOptionsByInstance(softwareTitleID, instanceID, computerID, @Changes): the
            // options of the instance, with the unsaved changes of their use applied.
            XpoSession.RegisterTableFunction("dbo.Grid_OracleInstanceOptionsByInstance", (session, args) =>
                OracleInstanceOptions(session, Convert.ToInt32(args[1]), (ListChanges<int, OracleInstanceOptionsEditModel>)args[3]));
            // dbo.Grid_OracleInstanceUsersByInstance(instanceID, @Changes): the users of the instance, with the
            // unsaved changes applied.
            XpoSession.RegisterTableFunction("dbo.Grid_OracleInstanceUsersByInstance", (session, args) =>
                OracleInstanceUsers(session, Convert.ToInt32(args[0]), (ListChanges<int, OracleUsersEditModel>)args[1]));
            // dbo.Grid_OracleUsers: the user accounts, with the number of instances each is a user of.
            XpoSession.RegisterTableFunction("dbo.Grid_OracleUsers", (session, args) =>
            {
                ILookup<int, InstanceUser> instances = session.Query<InstanceUser>().ToList().ToLookup(u => u.LicenseUserID);
                return session.Query<LicenseUser>().ToList().Select(u => new OracleInstanceUserSearchListModel
                {
                    Id = u.LicenseUserID,
                    Name = u.Description ?? u.UserName,
                    Login = u.LicenseUserLogin,
                    Instances = instances[u.LicenseUserID].Count()
                }).OrderBy(u => u.Name).ToList();
            });
            // dbo.Grid_OracleEbsServerInstanceApplicationsByInstance(instanceID): the EBS applications of the
            // EBS server instance.
            XpoSession.RegisterTableFunction("dbo.Grid_OracleEbsServerInstanceApplicationsByInstance", (session, args) =>
            {
                int serverInstanceID = Convert.ToInt32(args[0]);
                return session.Query<Instance>().Where(i => i.ParentInstanceID == serverInstanceID && serverInstanceID != 0).ToList().Select(i => new OracleEBSServerApplicationsListModel
                {
                    Id = i.InstanceID,
                    Name = i.InstanceName,
                    Application = TitleName(session, i.SoftwareTitleID),
                    Computer = ComputerName(session, i.ComplianceComputerID),
                    LastInventoryDate = i.InventoryDate
                }).OrderBy(i => i.Name).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.OracleDBversion", (session, args) =>
                session.Query<OracleDatabaseVersion>().ToList().Select(v => new OracleDbVersion { VersionID = v.VersionID, VersionName = v.VersionName }).ToList());
            XpoSession.RegisterTableFunction("dbo.OracleDBEdition", (session, args) =>
                session.Query<OracleDatabaseEdition>().ToList().Select(e => new OracleDBEdition { EditionId = e.EditionID, EditionName = e.EditionName }).ToList());
        }

        /// <summary>
        /// dbo.GetOracleFeatureEvidences: the feature usage checks of the option in the instance, one row per
        /// check, with the option's feature name; the message values that a check left empty are NULL.
        /// </summary>
        internal static IList<DatabaseObject> GetOracleFeatureEvidences(XpoSession session, int instanceID, int optionSoftwareTitleID)
        {
            return session.Query<OracleFeatureEvidence>().Where(e => e.InstanceID == instanceID && e.OptionSoftwareTitleID == optionSoftwareTitleID)
                .OrderBy(e => e.OracleFeatureEvidenceID).ToList().Select(e =>
                {
                    var row = new DatabaseObject();
                    row["FeatureName"] = e.FeatureName;
                    row["Key"] = e.EvidenceKey;
                    row["MessageKey"] = e.MessageKey;
                    row["Used"] = e.Used;
                    row["HostName"] = e.HostName;
                    row["IsLocal"] = e.IsLocal;
                    row["ScanDate"] = e.ScanDate;
                    string[] values = { e.Value1, e.Value2, e.Value3, e.Value4, e.Value5 };
                    for (int i = 0; i < values.Length; i++)
                    {
                        row["Value" + (i + 1)] = (object)values[i] ?? DBNull.Value;
                    }
                    return row;
                }).ToList();
        }

        /// <summary>
        /// dbo.InstanceAttributeGetAllByInstanceID
        /// </summary>
        internal static IList<AttributeInfo> InstanceAttributeGetAllByInstanceID(XpoSession session, int instanceID)
        {
            return session.Query<InstanceAttribute>().Where(a => a.InstanceID == instanceID).OrderBy(a => a.AttributeName).ToList()
                .Select(a => new AttributeInfo { AttributeName = a.AttributeName, AttributeValue = a.AttributeValue }).ToList();
        }

        /// <summary>
        /// The options of the instance: an option is used in inventory where a feature usage check of it found
        /// it used; the operator's decision, where there is one, overrides the inventory.
        /// </summary>
        private static List<OracleInstanceOptionsListModel> OracleInstanceOptions(XpoSession session, int instanceID, ListChanges<int, OracleInstanceOptionsEditModel> changes)
        {
            var used = new HashSet<int>(session.Query<OracleFeatureEvidence>().Where(e => e.InstanceID == instanceID && e.Used).Select(e => e.OptionSoftwareTitleID));
            Dictionary<int, OracleInstanceOptionsEditModel> updated = changes.Updated.GroupBy(o => o.SoftwareTitleId).ToDictionary(g => g.Key, g => g.Last());
            return session.Query<InstanceComponent>().Where(c => c.InstanceID == instanceID).ToList().Select(c =>
            {
                int? usage = updated.ContainsKey(c.SoftwareTitleID) ? updated[c.SoftwareTitleID].Usage : c.UsedOverride;
                bool usedInInventory = used.Contains(c.SoftwareTitleID);
                return new OracleInstanceOptionsListModel
                {
                    Id = c.SoftwareTitleID,
                    SoftwareTitleId = c.SoftwareTitleID,
                    Name = TitleName(session, c.SoftwareTitleID),
                    UsedInInventory = usedInInventory,
                    Usage = usage,
                    IsUsed = usage.HasValue ? usage.Value == 1 : usedInInventory
                };
            }).OrderBy(o => o.Name).ToList();
        }

        /// <summary>
        /// The users of the instance, with the added ones shown, the removed ones left out and the changed
        /// quantities taken.
        /// </summary>
        private static List<OracleInstanceUserListModel> OracleInstanceUsers(XpoSession session, int instanceID, ListChanges<int, OracleUsersEditModel> changes)
        {
            var removed = new HashSet<int>(changes.Removed.Select(u => u.UserId));
            Dictionary<int, OracleUsersEditModel> updated = changes.Updated.GroupBy(u => u.UserId).ToDictionary(g => g.Key, g => g.Last());
            List<OracleInstanceUserListModel> users = session.Query<InstanceUser>().Where(u => u.InstanceID == instanceID).ToList()
                .Where(u => !removed.Contains(u.LicenseUserID)).Select(u =>
                {
                    LicenseUser user = session.GetObjectByKey<LicenseUser>(u.LicenseUserID);
                    return new OracleInstanceUserListModel
                    {
                        Id = u.LicenseUserID,
                        UserId = u.LicenseUserID,
                        Name = user == null ? null : user.Description ?? user.UserName,
                        Login = user == null ? null : user.LicenseUserLogin,
                        Quantity = updated.ContainsKey(u.LicenseUserID) ? updated[u.LicenseUserID].Quantity : u.Quantity
                    };
                }).ToList();
            users.AddRange(changes.Added.Where(a => !users.Any(u => u.UserId == a.UserId && a.UserId > 0)).Select(a => new OracleInstanceUserListModel
            {
                UserId = a.UserId,
                Name = a.Name,
                Quantity = a.Quantity
            }));
            return users.OrderBy(u => u.Name).ToList();
        }

        private static string TitleName(XpoSession session, int softwareTitleID)
        {
            SoftwareTitle title = softwareTitleID == 0 ? null : session.GetObjectByKey<SoftwareTitle>(softwareTitleID);
            return title == null ? null : title.FullName;
        }
    }
}
