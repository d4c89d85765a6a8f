// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the table functions and procedures of a licence's consumption, its PVU
// consumption by region and source, and the analysis of why devices and users consume a licence.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Xpo.DB;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The allocation status that removes an allocation when the edit is saved.
        /// </summary>
        private const int RemovedAllocationStatus = 4;

        /// <summary>
        /// The inventory source whose PVU consumption counts as reported by IBM License Metric Tool.
        /// </summary>
        private const string IlmtInventorySource = "ILMT";

        private static void RegisterLicenseConsumption()
        {
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseComputerConsumptionListModelByLicense", (session, args) =>
                ComputerConsumption(session, (int?)args[0], ComputerChanges(args[2]), false));
            XpoSession.RegisterTableFunction("dbo.Grid_LicensePVUComputerConsumptionListModelByLicense", (session, args) =>
                ComputerConsumption(session, (int?)args[0], ComputerChanges(args[2]), true));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseUserConsumptionListModelByLicense", (session, args) =>
                UserConsumption(session, (int?)args[0], (ListChanges<int, LicenseUserConsumptionEditModel>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseCALUserConsumptionListModelByLicense", (session, args) =>
                CalUserConsumption(session, (int?)args[0], (ListChanges<string, LicenseCALUserConsumptionEditModel>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseCALDeviceConsumptionListModelByLicense", (session, args) =>
                CalDeviceConsumption(session, (int?)args[0], (ListChanges<string, LicenseCALDeviceConsumptionEditModel>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_LicenseOracleInstanceConsumptionListModelByLicense", (session, args) =>
                OracleInstanceConsumption(session, (int?)args[0], args[2]));
            XpoSession.RegisterTableFunction("dbo.OracleInstanceUserByLicenseID", (session, args) => OracleInstanceUsers(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.OracleApplicationUserByLicenseID", (session, args) => OracleInstanceUsers(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.Grid_OracleUserConsumptionListModelByLicense", (session, args) =>
                OracleUserConsumption(session, Convert.ToInt32(args[0]), args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_OracleApplicationUserConsumptionListModelByLicense", (session, args) =>
                OracleUserConsumption(session, Convert.ToInt32(args[0]), args[1]));
            // The links of Oracle instances to the licences allocated to them are read from the allocations
            // when the consumption is read, so there is nothing to bring up to date.
            XpoSession.RegisterProcedure("dbo.OracleUserConsumptionUpdateOracleInstanceSoftwareLicense", (session, args) => null);

            XpoSession.RegisterTableFunction("dbo.LicenseAssignmentReasons", (session, args) => LicenseAssignmentReasons(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.DeviceLicenseAssignmentReasons", (session, args) =>
                AllAssignmentReasons(session).Where(r => r.ObjectType == "Device" && r.ObjectID == Convert.ToInt32(args[0])).Select(r => new DeviceLicenseAssignmentReasonModel
                {
                    ComplianceComputerID = r.ObjectID,
                    SoftwareLicenseID = r.SoftwareLicenseID,
                    LicenseName = LicenseName(session, r.SoftwareLicenseID),
                    IsConsuming = r.IsConsuming,
                    Consumed = r.Consumed,
                    Reason = r.Reason,
                    ExemptionReason = r.ExemptionReason
                }).ToList());
            XpoSession.RegisterTableFunction("dbo.UserLicenseAssignmentReasons", (session, args) =>
                AllAssignmentReasons(session).Where(r => r.ObjectType == "User" && r.ObjectID == Convert.ToInt32(args[0])).Select(r => new UserLicenseAssignmentReasonModel
                {
                    ComplianceUserID = r.ObjectID,
                    SoftwareLicenseID = r.SoftwareLicenseID,
                    LicenseName = LicenseName(session, r.SoftwareLicenseID),
                    IsConsuming = r.IsConsuming,
                    Consumed = r.Consumed,
                    Reason = r.Reason,
                    ExemptionReason = r.ExemptionReason
                }).ToList());

            // PVU consumption: the PVU points that a licence's allocations to computers consume, by the region
            // of the computers' locations (0 where unknown) and by whether the inventory is eligible for
            // sub-capacity counting (reported by ILMT, or the licence allows other sources).
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsConsumedPerHostSCDTotalsCurrentUser", (session, args) =>
                PvuConsumptionByRegion(session, Convert.ToInt32(args[0])));
            // The store keeps no history of consumption, so the peak of the period is the consumption now.
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsPeakPerHostSCDTotalsCurrentUser", (session, args) =>
                PvuConsumptionByRegion(session, Convert.ToInt32(args[0])));
            XpoSession.RegisterTableFunction("dbo.TableSoftwareLicensePVUPointsPeakConsumedTotalsPerSourceCurrentUser", (session, args) =>
            {
                var points = PvuAllocations(session, Convert.ToInt32(args[0])).ToList();
                return new[]
                {
                    new PvuConsumptionBySourceModel
                    {
                        ConsumedFromILMT = points.Where(p => p.Value.InventorySource == IlmtInventorySource).Sum(p => p.Key.NumberAllocated),
                        ConsumedFromOther = points.Where(p => p.Value.InventorySource != IlmtInventorySource).Sum(p => p.Key.NumberAllocated)
                    }
                };
            });
            // The current PVU reconciliation period: the calendar quarter so far.
            XpoSession.RegisterProcedure("dbo.PVULicenseReconcileGetCurrentPeriod", (session, args) =>
            {
                DateTime now = DateTime.Now;
                ((SprocParameter)args[0]).Value = new DateTime(now.Year, (now.Month - 1) / 3 * 3 + 1, 1);
                ((SprocParameter)args[1]).Value = now;
                return null;
            });
        }

        /// <summary>
        /// An allocation to be added, changed or removed by the unsaved edit of a licence's consumption.
        /// </summary>
        private sealed class AllocationChange
        {
            public string Change { get; set; }

            public int? ComputerID { get; set; }

            public int? UserID { get; set; }

            public int? InstanceID { get; set; }

            public int? AccessingUserID { get; set; }

            public bool? Assigned { get; set; }

            public int? NumberAllocated { get; set; }

            public int? Status { get; set; }

            public int ExemptionReasonID { get; set; }

            public int? KeyID { get; set; }
        }

        /// <summary>
        /// The allocations of the licence of the kind, with the unsaved changes applied: a change sets the
        /// values it carries on a copy of the allocation (or on a new one); a removed entry, one no longer
        /// assigned and one given the removed status are not among them.
        /// </summary>
        private static List<SoftwareLicenseAllocation> AllocationsWithChanges(XpoSession session, int? licenseID, Func<SoftwareLicenseAllocation, bool> kind, IEnumerable<AllocationChange> changes)
        {
            var allocations = session.Query<SoftwareLicenseAllocation>().Where(a => licenseID.HasValue && a.SoftwareLicenseID == licenseID.Value).ToList().Where(kind)
                .Select(a => new SoftwareLicenseAllocation(a.SoftwareLicenseID, a.ComplianceComputerIDNullable, a.ComplianceUserIDNullable, a.DatabaseInstanceIDNullable, a.InstanceUserIDNullable, a.AccessingComputerIDNullable, a.AccessingUserIDNullable)
                {
                    SoftwareLicenseAllocationID = a.SoftwareLicenseAllocationID,
                    NumberAllocated = a.NumberAllocated,
                    NumberUsed = a.NumberUsed,
                    SoftwareLicenseAllocationStatusID = a.SoftwareLicenseAllocationStatusID,
                    SoftwareLicenseAllocationUserTypeIDNullable = a.SoftwareLicenseAllocationUserTypeIDNullable,
                    SoftwareLicenseExemptionReasonIDNullable = a.SoftwareLicenseExemptionReasonIDNullable,
                    SoftwareLicenseKeyIDNullable = a.SoftwareLicenseKeyIDNullable
                }).ToList();
            foreach (AllocationChange change in changes)
            {
                SoftwareLicenseAllocation allocation = allocations.FirstOrDefault(a => a.ComplianceComputerIDNullable == change.ComputerID && a.ComplianceUserIDNullable == change.UserID
                    && a.DatabaseInstanceIDNullable == change.InstanceID && a.AccessingUserIDNullable == change.AccessingUserID);
                if (change.Change == "removed" || change.Assigned == false && change.ExemptionReasonID <= 0 || change.Status == RemovedAllocationStatus)
                {
                    allocations.Remove(allocation);
                    continue;
                }
                if (allocation == null)
                {
                    allocation = new SoftwareLicenseAllocation(licenseID ?? 0, change.ComputerID, change.UserID, change.InstanceID, null, null, change.AccessingUserID) { SoftwareLicenseAllocationStatusID = 1 };
                    allocations.Add(allocation);
                }
                allocation.NumberAllocated = change.NumberAllocated ?? allocation.NumberAllocated;
                allocation.SoftwareLicenseAllocationStatusID = change.Status ?? allocation.SoftwareLicenseAllocationStatusID;
                allocation.SoftwareLicenseExemptionReasonIDNullable = change.ExemptionReasonID > 0 ? (int?)change.ExemptionReasonID : null;
                allocation.SoftwareLicenseKeyIDNullable = change.KeyID ?? allocation.SoftwareLicenseKeyIDNullable;
            }
            return allocations;
        }

        /// <summary>
        /// The licences that an allocation consumes: none where it is exempt, else the number allocated, at least one.
        /// </summary>
        private static int Consumed(SoftwareLicenseAllocation allocation)
        {
            return allocation.SoftwareLicenseExemptionReasonIDNullable.HasValue ? 0 : Math.Max(allocation.NumberAllocated, 1);
        }

        private static string ExemptionReason(XpoSession session, int? exemptionReasonID)
        {
            SoftwareLicenseExemptionReasonInfo reason = exemptionReasonID.HasValue ? session.GetObjectByKey<SoftwareLicenseExemptionReasonInfo>(exemptionReasonID.Value) : null;
            return reason == null ? null : reason.ExemptionReason;
        }

        private static string ComputerName(XpoSession session, int? computerID)
        {
            ComplianceComputer computer = computerID.HasValue ? session.GetObjectByKey<ComplianceComputer>(computerID.Value) : null;
            return computer == null ? null : computer.ComputerName;
        }

        private static string UserName(XpoSession session, int? userID)
        {
            ComplianceUser user = userID.HasValue ? session.GetObjectByKey<ComplianceUser>(userID.Value) : null;
            return user == null ? null : user.UserName;
        }

        private static string LicenseName(XpoSession session, int licenseID)
        {
            SoftwareLicense license = session.GetObjectByKey<SoftwareLicense>(licenseID);
            return license == null ? null : license.Name;
        }

        /// <summary>
        /// The changes that a grid sends as XML (<see cref="ListChanges{TKey, TModel}.ToXml"/>): each element's name and attributes.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, Func<string, string>>> XmlChanges(object changesXml)
        {
            string xml = changesXml == null ? null : changesXml.ToString();
            if (String.IsNullOrEmpty(xml))
            {
                return Enumerable.Empty<KeyValuePair<string, Func<string, string>>>();
            }
            return XElement.Parse(xml).Elements().Select(e => new KeyValuePair<string, Func<string, string>>(e.Name.LocalName, name =>
            {
                XAttribute attribute = e.Attribute(name);
                return attribute == null ? null : attribute.Value;
            })).ToList();
        }

        private static int? XmlInt(string value)
        {
            return String.IsNullOrEmpty(value) ? (int?)null : Int32.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool? XmlBool(string value)
        {
            return String.IsNullOrEmpty(value) ? (bool?)null : Boolean.Parse(value);
        }

        /// <summary>
        /// The ID in a tree key such as "1234" or "LD1234".
        /// </summary>
        private static int TreeKeyID(string treeKey)
        {
            int id;
            return Int32.TryParse(treeKey, out id) ? id : Int32.Parse(treeKey.Substring(2), CultureInfo.InvariantCulture);
        }

        private static IEnumerable<AllocationChange> ComputerChanges(object changesXml)
        {
            return XmlChanges(changesXml).Select(c => new AllocationChange
            {
                Change = c.Key,
                ComputerID = TreeKeyID(c.Value("TreeKey")),
                Assigned = XmlBool(c.Value("Assigned")),
                NumberAllocated = XmlInt(c.Value("NumberAllocated")),
                Status = XmlInt(c.Value("SoftwareLicenseAllocationStatus")),
                ExemptionReasonID = XmlInt(c.Value("SoftwareLicenseExemptionReasonID")) ?? 0,
                KeyID = XmlInt(c.Value("SoftwareLicenseKeyID")) > 0 ? XmlInt(c.Value("SoftwareLicenseKeyID")) : null
            }).ToList();
        }

        /// <summary>
        /// dbo.Grid_LicenseComputerConsumptionListModelByLicense and, with <paramref name="points"/>,
        /// dbo.Grid_LicensePVUComputerConsumptionListModelByLicense, where a computer consumes the PVU points allocated to it.
        /// </summary>
        private static IEnumerable<LicenseComputerConsumptionListModel> ComputerConsumption(XpoSession session, int? licenseID, IEnumerable<AllocationChange> changes, bool points)
        {
            return AllocationsWithChanges(session, licenseID, a => a.ComplianceComputerIDNullable.HasValue && a.DatabaseInstanceIDNullable == null, changes)
                .Select(a => new LicenseComputerConsumptionListModel
                {
                    TreeKey = a.ComplianceComputerIDNullable.Value.ToString(CultureInfo.InvariantCulture),
                    ComplianceComputerID = a.ComplianceComputerIDNullable.Value,
                    ComputerName = ComputerName(session, a.ComplianceComputerIDNullable),
                    Assigned = true,
                    NumberAllocated = a.NumberAllocated,
                    Consumed = points ? (a.SoftwareLicenseExemptionReasonIDNullable.HasValue ? 0 : a.NumberAllocated) : Consumed(a),
                    SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID,
                    SoftwareLicenseExemptionReasonID = a.SoftwareLicenseExemptionReasonIDNullable,
                    ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable),
                    SoftwareLicenseKeyID = a.SoftwareLicenseKeyIDNullable
                }).ToList();
        }

        /// <summary>
        /// dbo.Grid_LicenseUserConsumptionListModelByLicense.
        /// </summary>
        private static IEnumerable<LicenseUserConsumptionListModel> UserConsumption(XpoSession session, int? licenseID, ListChanges<int, LicenseUserConsumptionEditModel> changes)
        {
            changes = changes ?? new ListChanges<int, LicenseUserConsumptionEditModel>();
            var allocationChanges = TaggedChanges(changes)
                .Select(c => new AllocationChange
                {
                    Change = c.Key,
                    UserID = c.Value.ComplianceUserID,
                    Assigned = c.Value.Assigned,
                    Status = c.Value.SoftwareLicenseAllocationStatus.HasValue ? (int?)c.Value.SoftwareLicenseAllocationStatusDefault : null,
                    ExemptionReasonID = c.Value.SoftwareLicenseExemptionReasonID,
                    KeyID = c.Value.SoftwareLicenseKeyID > 0 ? (int?)c.Value.SoftwareLicenseKeyID : null
                });
            return AllocationsWithChanges(session, licenseID, a => a.ComplianceUserIDNullable.HasValue && a.ComplianceComputerIDNullable == null && a.AccessingUserIDNullable == null, allocationChanges)
                .Select(a =>
                {
                    ComplianceUser user = session.GetObjectByKey<ComplianceUser>(a.ComplianceUserIDNullable.Value);
                    return new LicenseUserConsumptionListModel
                    {
                        ComplianceUserID = a.ComplianceUserIDNullable.Value,
                        UserName = user == null ? null : user.UserName,
                        Domain = user == null ? null : user.Domain,
                        Assigned = true,
                        NumberAllocated = a.NumberAllocated,
                        Consumed = Consumed(a),
                        SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID,
                        SoftwareLicenseExemptionReasonID = a.SoftwareLicenseExemptionReasonIDNullable,
                        ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable),
                        SoftwareLicenseAllocationUserType = a.SoftwareLicenseAllocationUserTypeIDNullable,
                        SoftwareLicenseKeyID = a.SoftwareLicenseKeyIDNullable
                    };
                }).ToList();
        }

        /// <summary>
        /// The ID that follows the two-letter prefix of a part of a CAL row's unique ID ("AU17-CU30"), or null where it is 0 or missing.
        /// </summary>
        private static int? UniqueIDPart(string uniqueID, int part)
        {
            string[] parts = (uniqueID ?? String.Empty).Split('-');
            int? id = parts.Length > part && parts[part].Length > 2 ? XmlInt(parts[part].Substring(2)) : null;
            return id == 0 ? null : id;
        }

        /// <summary>
        /// dbo.Grid_LicenseCALUserConsumptionListModelByLicense.
        /// </summary>
        private static IEnumerable<LicenseCALUserConsumptionListModel> CalUserConsumption(XpoSession session, int? licenseID, ListChanges<string, LicenseCALUserConsumptionEditModel> changes)
        {
            changes = changes ?? new ListChanges<string, LicenseCALUserConsumptionEditModel>();
            var allocationChanges = TaggedChanges(changes)
                .Select(c => new AllocationChange
                {
                    Change = c.Key,
                    UserID = String.IsNullOrEmpty(c.Value.UniqueID) ? (c.Value.ComplianceUserID != 0 ? (int?)c.Value.ComplianceUserID : null) : UniqueIDPart(c.Value.UniqueID, 1),
                    AccessingUserID = String.IsNullOrEmpty(c.Value.UniqueID) ? null : UniqueIDPart(c.Value.UniqueID, 0),
                    Assigned = c.Value.Assigned,
                    NumberAllocated = c.Value.NumberAllocated ?? 1,
                    Status = c.Value.SoftwareLicenseAllocationStatus,
                    ExemptionReasonID = c.Value.SoftwareLicenseExemptionReasonID
                });
            return AllocationsWithChanges(session, licenseID, a => a.ComplianceComputerIDNullable == null && (a.ComplianceUserIDNullable.HasValue || a.AccessingUserIDNullable.HasValue), allocationChanges)
                .Select(a => new LicenseCALUserConsumptionListModel
                {
                    UniqueID = String.Format(CultureInfo.InvariantCulture, "AU{0}-CU{1}", a.AccessingUserIDNullable ?? 0, a.ComplianceUserIDNullable ?? 0),
                    ComplianceUserID = a.ComplianceUserIDNullable ?? 0,
                    AccessingUserID = a.AccessingUserIDNullable,
                    UserName = UserName(session, a.ComplianceUserIDNullable ?? a.AccessingUserIDNullable),
                    Assigned = true,
                    NumberAllocated = a.NumberAllocated,
                    Consumed = Consumed(a),
                    SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID,
                    SoftwareLicenseExemptionReasonID = a.SoftwareLicenseExemptionReasonIDNullable,
                    ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable)
                }).ToList();
        }

        /// <summary>
        /// dbo.Grid_LicenseCALDeviceConsumptionListModelByLicense.
        /// </summary>
        private static IEnumerable<LicenseCALDeviceConsumptionListModel> CalDeviceConsumption(XpoSession session, int? licenseID, ListChanges<string, LicenseCALDeviceConsumptionEditModel> changes)
        {
            changes = changes ?? new ListChanges<string, LicenseCALDeviceConsumptionEditModel>();
            var allocationChanges = TaggedChanges(changes)
                .Select(c => new AllocationChange
                {
                    Change = c.Key,
                    ComputerID = String.IsNullOrEmpty(c.Value.UniqueID) ? (c.Value.ComplianceComputerID != 0 ? (int?)c.Value.ComplianceComputerID : null) : UniqueIDPart(c.Value.UniqueID, 1),
                    Assigned = c.Value.Assigned,
                    NumberAllocated = c.Value.NumberAllocated ?? 1,
                    Status = c.Value.SoftwareLicenseAllocationStatus,
                    ExemptionReasonID = c.Value.SoftwareLicenseExemptionReasonID
                }).Where(c => c.ComputerID.HasValue);
            return AllocationsWithChanges(session, licenseID, a => a.ComplianceComputerIDNullable.HasValue && a.DatabaseInstanceIDNullable == null, allocationChanges)
                .Select(a => new LicenseCALDeviceConsumptionListModel
                {
                    UniqueID = String.Format(CultureInfo.InvariantCulture, "AC0-CC{0}", a.ComplianceComputerIDNullable.Value),
                    ComplianceComputerID = a.ComplianceComputerIDNullable.Value,
                    ComputerName = ComputerName(session, a.ComplianceComputerIDNullable),
                    Assigned = true,
                    NumberAllocated = a.NumberAllocated,
                    Consumed = Consumed(a),
                    SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID,
                    SoftwareLicenseExemptionReasonID = a.SoftwareLicenseExemptionReasonIDNullable,
                    ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable)
                }).ToList();
        }

        /// <summary>
        /// dbo.Grid_LicenseOracleInstanceConsumptionListModelByLicense: the instances ("IN" and the ID) and
        /// computers allocated to an Oracle licence.
        /// </summary>
        private static IEnumerable<LicenseOracleInstanceConsumptionListModel> OracleInstanceConsumption(XpoSession session, int? licenseID, object changesXml)
        {
            var changes = XmlChanges(changesXml).Select(c =>
            {
                string treeKey = c.Value("TreeKey");
                bool instance = treeKey.Length > 2 && treeKey.StartsWith("IN", StringComparison.Ordinal);
                return new AllocationChange
                {
                    Change = c.Key,
                    InstanceID = instance ? XmlInt(treeKey.Substring(2)) : null,
                    ComputerID = instance ? (int?)null : TreeKeyID(treeKey),
                    Assigned = XmlBool(c.Value("Assigned")),
                    NumberAllocated = XmlInt(c.Value("NumberAllocated")),
                    Status = XmlInt(c.Value("SoftwareLicenseAllocationStatus")),
                    ExemptionReasonID = XmlInt(c.Value("SoftwareLicenseExemptionReasonID")) ?? 0
                };
            }).ToList();
            return AllocationsWithChanges(session, licenseID, a => a.DatabaseInstanceIDNullable.HasValue || a.ComplianceComputerIDNullable.HasValue && a.ComplianceUserIDNullable == null, changes)
                .Select(a =>
                {
                    Instance instance = a.DatabaseInstanceIDNullable.HasValue ? session.GetObjectByKey<Instance>(a.DatabaseInstanceIDNullable.Value) : null;
                    return new LicenseOracleInstanceConsumptionListModel
                    {
                        TreeKey = a.DatabaseInstanceIDNullable.HasValue
                            ? "IN" + a.DatabaseInstanceIDNullable.Value.ToString(CultureInfo.InvariantCulture)
                            : a.ComplianceComputerIDNullable.Value.ToString(CultureInfo.InvariantCulture),
                        DatabaseInstanceID = a.DatabaseInstanceIDNullable,
                        ComplianceComputerID = instance != null ? instance.ComplianceComputerID : a.ComplianceComputerIDNullable,
                        Name = instance != null ? instance.InstanceName : ComputerName(session, a.ComplianceComputerIDNullable),
                        Assigned = true,
                        NumberAllocated = a.NumberAllocated,
                        Consumed = Consumed(a),
                        SoftwareLicenseAllocationStatus = a.SoftwareLicenseAllocationStatusID,
                        SoftwareLicenseExemptionReasonID = a.SoftwareLicenseExemptionReasonIDNullable,
                        ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable)
                    };
                }).ToList();
        }

        /// <summary>
        /// dbo.OracleInstanceUserByLicenseID: the user accounts of the instances allocated to the licence, and
        /// of the instances on the computers allocated to it.
        /// </summary>
        private static IEnumerable<OracleInstanceUserModel> OracleInstanceUsers(XpoSession session, int licenseID)
        {
            var allocations = session.Query<SoftwareLicenseAllocation>().Where(a => a.SoftwareLicenseID == licenseID && a.SoftwareLicenseExemptionReasonIDNullable == null).ToList();
            var instanceIDs = new HashSet<int>(session.Query<Instance>().ToList()
                .Where(i => allocations.Any(a => a.DatabaseInstanceIDNullable == i.InstanceID || a.DatabaseInstanceIDNullable == null && a.ComplianceComputerIDNullable.HasValue && a.ComplianceComputerIDNullable == i.ComplianceComputerID))
                .Select(i => i.InstanceID));
            return session.Query<InstanceUser>().Where(u => instanceIDs.Contains(u.InstanceID)).ToList().Select(u =>
            {
                LicenseUser user = session.GetObjectByKey<LicenseUser>(u.LicenseUserID);
                return new OracleInstanceUserModel
                {
                    OracleUser = user == null ? null : user.UserName,
                    AccountStatus = u.AccountStatusNullable,
                    CreationDate = u.CreationDateNullable,
                    IsManualUser = u.IsManualUser,
                    LastLogonDate = u.LastLogonDateNullable,
                    TempTablespace = u.TempTablespaceNullable,
                    PrimaryKey = new OracleInstanceUserModel_PrimaryKey { InstanceID = u.InstanceID, LicenseUserID = u.LicenseUserID }
                };
            }).Where(u => u.OracleUser != null).ToList();
        }

        /// <summary>
        /// dbo.Grid_OracleUserConsumptionListModelByLicense: the Oracle users of the licence's instances, by
        /// name, each consuming the largest quantity of its accounts (one where none is set), or the count
        /// that the unsaved changes give it.
        /// </summary>
        private static IEnumerable<OracleUserConsumptionListModel> OracleUserConsumption(XpoSession session, int licenseID, object changesXml)
        {
            var changed = XmlChanges(changesXml).Where(c => c.Value("OracleUser") != null)
                .ToDictionary(c => c.Value("OracleUser").ToLowerInvariant(), c => XmlInt(c.Value("CountConsumed")));
            var quantities = session.Query<InstanceUser>().ToList().ToDictionary(u => Tuple.Create(u.InstanceID, u.LicenseUserID), u => u.Quantity);
            return OracleInstanceUsers(session, licenseID)
                .GroupBy(u => u.OracleUser.ToLowerInvariant())
                .Select(g =>
                {
                    int? count;
                    if (!changed.TryGetValue(g.Key, out count))
                    {
                        count = g.Max(u => Math.Max(quantities[Tuple.Create(u.PrimaryKey.InstanceID, u.PrimaryKey.LicenseUserID)], 1));
                    }
                    return new OracleUserConsumptionListModel { OracleUser = g.First().OracleUser, Instances = g.Count(), CountConsumed = count ?? 0 };
                }).ToList();
        }

        /// <summary>
        /// Why each device, user and instance allocated to a licence consumes it or is exempt from it.
        /// </summary>
        private static IEnumerable<LicenseAssignmentReasonModel> AllAssignmentReasons(XpoSession session)
        {
            return session.Query<SoftwareLicenseAllocation>().ToList().Select(a =>
            {
                string objectType = a.DatabaseInstanceIDNullable.HasValue ? "Instance" : a.ComplianceComputerIDNullable.HasValue ? "Device" : "User";
                int objectID = a.DatabaseInstanceIDNullable ?? a.ComplianceComputerIDNullable ?? a.ComplianceUserIDNullable ?? a.AccessingUserIDNullable ?? 0;
                Instance instance = a.DatabaseInstanceIDNullable.HasValue ? session.GetObjectByKey<Instance>(objectID) : null;
                return new LicenseAssignmentReasonModel
                {
                    SoftwareLicenseID = a.SoftwareLicenseID,
                    ObjectType = objectType,
                    ObjectID = objectID,
                    ObjectName = objectType == "Instance" ? (instance == null ? null : instance.InstanceName) : objectType == "Device" ? ComputerName(session, objectID) : UserName(session, objectID),
                    IsConsuming = !a.SoftwareLicenseExemptionReasonIDNullable.HasValue,
                    Consumed = Consumed(a),
                    Reason = a.SoftwareLicenseExemptionReasonIDNullable.HasValue ? "Exempt" : "Allocated",
                    ExemptionReason = ExemptionReason(session, a.SoftwareLicenseExemptionReasonIDNullable)
                };
            }).ToList();
        }

        /// <summary>
        /// dbo.LicenseAssignmentReasons: why each device, user and instance consumes the licence or is exempt from it.
        /// </summary>
        private static IEnumerable<LicenseAssignmentReasonModel> LicenseAssignmentReasons(XpoSession session, int licenseID)
        {
            return AllAssignmentReasons(session).Where(r => r.SoftwareLicenseID == licenseID).ToList();
        }

        /// <summary>
        /// The licence's allocations to computers that are not exempt, each with its computer.
        /// </summary>
        private static IEnumerable<KeyValuePair<SoftwareLicenseAllocation, ComplianceComputer>> PvuAllocations(XpoSession session, int licenseID)
        {
            return session.Query<SoftwareLicenseAllocation>()
                .Where(a => a.SoftwareLicenseID == licenseID && a.ComplianceComputerIDNullable.HasValue && a.SoftwareLicenseExemptionReasonIDNullable == null)
                .ToList()
                .Select(a => new KeyValuePair<SoftwareLicenseAllocation, ComplianceComputer>(a, session.GetObjectByKey<ComplianceComputer>(a.ComplianceComputerIDNullable.Value) ?? new ComplianceComputer()))
                .ToList();
        }

        private static IEnumerable<PvuConsumptionByRegionModel> PvuConsumptionByRegion(XpoSession session, int licenseID)
        {
            SoftwareLicense license = session.GetObjectByKey<SoftwareLicense>(licenseID);
            bool anySource = license != null && license.AllowIBMPVUSubCapacityFromNonILMT;
            return PvuAllocations(session, licenseID)
                .GroupBy(p =>
                {
                    GroupEx location = p.Value.LocationID.HasValue ? session.GetObjectByKey<GroupEx>(p.Value.LocationID.Value) : null;
                    return new { RegionID = location == null ? 0 : location.RegionID ?? 0, Eligible = anySource || p.Value.InventorySource == IlmtInventorySource };
                })
                .Select(g => new PvuConsumptionByRegionModel { RegionID = g.Key.RegionID, IsEligibleInventory = g.Key.Eligible, Consumed = g.Sum(p => p.Key.NumberAllocated) })
                .ToList();
        }

        /// <summary>
        /// The rows of the unsaved changes, each with how it changed: "added", "updated" or "removed".
        /// </summary>
        private static IEnumerable<KeyValuePair<string, T>> TaggedChanges<TKey, T>(ListChanges<TKey, T> changes)
        {
            return changes.Added.Select(r => new KeyValuePair<string, T>("added", r))
                .Concat(changes.Updated.Select(r => new KeyValuePair<string, T>("updated", r)))
                .Concat(changes.Removed.Select(r => new KeyValuePair<string, T>("removed", r)));
        }
    }
}
