// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of installer, access, file and WMI
// evidence, of the CAL usage inventory and of the Oracle LMS audit evidence, each computing its answer from the
// stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.LicensingSettings;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const string c_OraclePublisher = "Oracle";

        private static void RegisterEvidence()
        {
            RegisterEvidenceLists();
            RegisterEvidenceRelations();
            RegisterEvidenceProcedures();
            RegisterEvidenceDeletes();
            RegisterCALUsage();
            RegisterOracleLms();
        }

        /// <summary>
        /// The evidence lists and searches: each evidence with the number of computers on which inventory found it
        /// (discovered where there are any, else inactive) and whether it is linked to an application.
        /// </summary>
        private static void RegisterEvidenceLists()
        {
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, int> matches = MatchesBy(session.Query<InstalledInstallerEvidence>().ToList(), f => f.InstallerEvidenceID, f => f.ComplianceComputerID);
                var assigned = new HashSet<int>(session.Query<SoftwareTitleInstallerEvidence>().Select(l => l.InstallerEvidenceID));
                return session.Query<InstallerEvidence>().ToList().Select(e => new InstallerEvidenceListModel
                {
                    InstallerEvidenceId = e.InstallerEvidenceID,
                    Name = e.DisplayName,
                    Version = e.Version,
                    Publisher = e.Publisher,
                    Type = e.InstallerEvidenceTypeID,
                    Matches = CountOf(matches, e.InstallerEvidenceID),
                    Active = CountOf(matches, e.InstallerEvidenceID) > 0,
                    StatusId = CountOf(matches, e.InstallerEvidenceID) > 0 ? 1 : 2,
                    Ignored = e.Ignored,
                    Assigned = assigned.Contains(e.InstallerEvidenceID),
                    CustomSource = (CustomSource)e.CustomSourceID
                }).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, int> matches = MatchesBy(session.Query<InstalledAccessEvidence>().ToList(), f => f.AccessEvidenceID, f => f.ComplianceComputerID);
                var assigned = new HashSet<int>(session.Query<SoftwareTitleAccessEvidence>().Select(l => l.AccessEvidenceID));
                return session.Query<AccessEvidence>().ToList().Select(e => new AccessEvidenceListModel
                {
                    AccessEvidenceId = e.AccessEvidenceID,
                    Name = e.Name,
                    Version = e.Version,
                    Edition = e.Edition,
                    Publisher = e.Publisher,
                    Matches = CountOf(matches, e.AccessEvidenceID),
                    Active = CountOf(matches, e.AccessEvidenceID) > 0,
                    StatusId = (int)(CountOf(matches, e.AccessEvidenceID) > 0 ? DataAccessEvidenceStatus.Discovered : DataAccessEvidenceStatus.Inactive),
                    Ignored = e.Ignored,
                    Assigned = assigned.Contains(e.AccessEvidenceID),
                    CustomSource = (CustomSource)e.CustomSourceID
                }).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, int> matches = MatchesBy(session.Query<InstalledFileEvidence>().ToList(), f => f.FileEvidenceID, f => f.ComplianceComputerID);
                var assigned = new HashSet<int>(session.Query<SoftwareTitleFileEvidence>().Select(l => l.FileEvidenceID));
                return session.Query<FileEvidence>().ToList().Select(e => new FileEvidenceListModel
                {
                    FileEvidenceId = e.FileEvidenceID,
                    Name = e.FileName,
                    Version = e.FileVersion,
                    Company = e.Company,
                    Description = e.Description,
                    Size = e.FileSize,
                    Matches = CountOf(matches, e.FileEvidenceID),
                    Active = CountOf(matches, e.FileEvidenceID) > 0,
                    StatusId = (int)(CountOf(matches, e.FileEvidenceID) > 0 ? FileEvidenceStatus.Discovered : FileEvidenceStatus.Inactive),
                    Ignored = e.Ignored,
                    Assigned = assigned.Contains(e.FileEvidenceID),
                    CustomSource = (CustomSource)e.CustomSourceID
                }).ToList();
            });

            // The searches for evidence to link to an application: the evidence that is not set aside.
            XpoSession.RegisterView(session => session.Query<InstallerEvidenceListModel>().ToList().Where(e => !e.Ignored).OrderBy(e => e.Name).Select(e => new InstallerEvidenceSearchModel
            {
                InstallerEvidenceID = e.InstallerEvidenceId,
                Name = e.Name,
                Version = e.Version,
                Publisher = e.Publisher,
                Matches = e.Matches
            }).ToList());
            XpoSession.RegisterView(session => session.Query<AccessEvidenceListModel>().ToList().Where(e => !e.Ignored).OrderBy(e => e.Name).Select(e => new AccessEvidenceSearchModel
            {
                AccessEvidenceID = e.AccessEvidenceId,
                Name = e.Name,
                Version = e.Version,
                Edition = e.Edition,
                Publisher = e.Publisher,
                Matches = e.Matches
            }).ToList());
            XpoSession.RegisterView(session => session.Query<FileEvidence>().ToList().Where(e => !e.Ignored).OrderBy(e => e.FileName).Select(e => new FileEvidenceSearchModel
            {
                FileEvidenceID = e.FileEvidenceID,
                FileName = e.FileName,
                FileVersion = e.FileVersion,
                Company = e.Company,
                Description = e.Description
            }).ToList());
            XpoSession.RegisterView(session => session.Query<WMIEvidence>().ToList().OrderBy(e => e.DisplayName).Select(e => new ApplicationEvidenceWMIListModel
            {
                WMIEvidenceID = e.WMIEvidenceID,
                DisplayName = e.DisplayName,
                Version = e.Version
            }).ToList());
        }

        /// <summary>
        /// An evidence's applications (with the unsaved changes of its edit applied) and the computers on which it was found.
        /// </summary>
        private static void RegisterEvidenceRelations()
        {
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationListModelByInstallerEvidence", (session, args) =>
            {
                HashSet<int> ids = WithChanges(session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.InstallerEvidenceID == EvidenceID(args)).Select(l => l.SoftwareTitleID), (ListChanges<int>)args[1]);
                return ApplicationsWith(session, ids).Select(t => new EvidenceApplicationListModel
                {
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationListModelByAccessEvidence", (session, args) =>
            {
                HashSet<int> ids = WithChanges(session.Query<SoftwareTitleAccessEvidence>().Where(l => l.AccessEvidenceID == EvidenceID(args)).Select(l => l.SoftwareTitleID), (ListChanges<int>)args[1]);
                return ApplicationsWith(session, ids).Select(t => new AccessEvidenceApplicationListModel
                {
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher
                }).ToList();
            });
            XpoSession.RegisterTableFunction("dbo.Grid_ApplicationListModelByFileEvidence", (session, args) =>
            {
                var changes = (ListChanges<int, FileEvidenceApplicationChangesModel>)args[1];
                Dictionary<int, int> rules = session.Query<SoftwareTitleFileEvidence>().Where(l => l.FileEvidenceID == EvidenceID(args)).ToList()
                    .GroupBy(l => l.SoftwareTitleID).ToDictionary(g => g.Key, g => g.First().EvidenceExistenceRuleID);
                foreach (FileEvidenceApplicationChangesModel change in changes.Added.Concat(changes.Updated))
                {
                    rules[change.SoftwareTitleID] = change.ExistenceRule;
                }
                foreach (FileEvidenceApplicationChangesModel change in changes.Removed)
                {
                    rules.Remove(change.SoftwareTitleID);
                }
                return ApplicationsWith(session, rules.Keys).Select(t => new EvidenceApplicationListModel
                {
                    SoftwareTitleID = t.Title.SoftwareTitleID,
                    FullName = t.Title.FullName,
                    Publisher = t.Publisher,
                    ExistenceRule = rules[t.Title.SoftwareTitleID]
                }).ToList();
            });

            XpoSession.RegisterTableFunction("dbo.Grid_ComputerListModelByInstallerEvidence", (session, args) =>
                ComputersWith(session, session.Query<InstalledInstallerEvidence>().Where(f => f.InstallerEvidenceID == EvidenceID(args)).Select(f => f.ComplianceComputerID))
                    .Select(c => new InstallerEvidenceComputerListModel { ComplianceComputerID = c.ComplianceComputerID, ComputerName = c.ComputerName, Domain = c.DomainName }).ToList());
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerListModelByFileEvidence", (session, args) =>
                ComputersWith(session, session.Query<InstalledFileEvidence>().Where(f => f.FileEvidenceID == EvidenceID(args)).Select(f => f.ComplianceComputerID))
                    .Select(c => new FileEvidenceComputerListModel { ComplianceComputerID = c.ComplianceComputerID, ComputerName = c.ComputerName, Domain = c.DomainName }).ToList());
            XpoSession.RegisterTableFunction("dbo.Grid_ComputerListModelByAccessEvidence", (session, args) =>
            {
                Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
                Dictionary<int, ComplianceUser> users = session.Query<ComplianceUser>().ToDictionary(u => u.ComplianceUserID);
                return session.Query<InstalledAccessEvidence>().Where(f => f.AccessEvidenceID == EvidenceID(args)).ToList()
                    .Where(f => computers.ContainsKey(f.ComplianceComputerID))
                    .OrderBy(f => computers[f.ComplianceComputerID].ComputerName)
                    .Select(f => new AccessEvidenceComputerListModel
                    {
                        AccessEvidenceComputerListModelKey = f.InstalledAccessEvidenceID.ToString(),
                        ComplianceComputerID = f.ComplianceComputerID,
                        ComputerName = computers[f.ComplianceComputerID].ComputerName,
                        Domain = computers[f.ComplianceComputerID].DomainName,
                        UserName = f.ComplianceUserID.HasValue && users.ContainsKey(f.ComplianceUserID.Value) ? users[f.ComplianceUserID.Value].UserName : null
                    }).ToList();
            });
        }

        /// <summary>
        /// The procedures that link evidence to applications, and the alerts of the applications that evidence is linked to.
        /// </summary>
        private static void RegisterEvidenceProcedures()
        {
            XpoSession.RegisterProcedure("dbo.SoftwareTitleInstallerEvidenceAdd", (session, args) =>
            {
                session.Save(new SoftwareTitleInstallerEvidence(Convert.ToInt32(args[0]), Convert.ToInt32(args[1])));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.SoftwareTitleAccessEvidenceAdd", (session, args) =>
            {
                session.Save(new SoftwareTitleAccessEvidence(Convert.ToInt32(args[0]), Convert.ToInt32(args[1])));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.SoftwareTitleFileEvidenceAdd", (session, args) =>
            {
                session.Save(new SoftwareTitleFileEvidence(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), 0, true, true));
                return null;
            });

            XpoSession.RegisterProcedure("dbo.ProcessAlertsForSoftwareTitles", (session, args) =>
            {
                ComplianceProcedures.ProcessAlertsForSoftwareTitles(session, IDsOf(args[0]));
                return null;
            });
            XpoSession.RegisterProcedure("dbo.ProcessAlertsForSoftwareTitleAccessEvidence", (session, args) =>
            {
                var ids = new HashSet<int>(IDsOf(args[0]));
                ComplianceProcedures.ProcessAlertsForSoftwareTitles(session, session.Query<SoftwareTitleAccessEvidence>()
                    .Where(l => ids.Contains(l.AccessEvidenceID)).Select(l => l.SoftwareTitleID).Distinct().ToArray());
                return null;
            });
            XpoSession.RegisterProcedure("dbo.GetAlertsBySoftwareTitleEvidenceIds", (session, args) =>
                AlertsOfApplications(session, session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.InstallerEvidenceID == Convert.ToInt32(args[0])).Select(l => l.SoftwareTitleID)));
            XpoSession.RegisterProcedure("dbo.GetAlertsBySoftwareTitleAccessEvidenceIds", (session, args) =>
                AlertsOfApplications(session, session.Query<SoftwareTitleAccessEvidence>().Where(l => l.AccessEvidenceID == Convert.ToInt32(args[0])).Select(l => l.SoftwareTitleID)));
        }

        /// <summary>
        /// The evidence's foreign keys cascade: a deleted evidence's links to applications and the computers on which
        /// it was found go with it, and the alerts of the applications that it was linked to are processed anew.
        /// </summary>
        private static void RegisterEvidenceDeletes()
        {
            XpoSession.RegisterDelete<InstallerEvidence>((session, e) => DeleteEvidenceRows(session, l => l.SoftwareTitleID,
                session.Query<SoftwareTitleInstallerEvidence>().Where(l => l.InstallerEvidenceID == e.InstallerEvidenceID),
                session.Query<InstalledInstallerEvidence>().Where(f => f.InstallerEvidenceID == e.InstallerEvidenceID)));
            XpoSession.RegisterDelete<AccessEvidence>((session, e) => DeleteEvidenceRows(session, l => l.SoftwareTitleID,
                session.Query<SoftwareTitleAccessEvidence>().Where(l => l.AccessEvidenceID == e.AccessEvidenceID),
                session.Query<InstalledAccessEvidence>().Where(f => f.AccessEvidenceID == e.AccessEvidenceID)));
            XpoSession.RegisterDelete<FileEvidence>((session, e) => DeleteEvidenceRows(session, l => l.SoftwareTitleID,
                session.Query<SoftwareTitleFileEvidence>().Where(l => l.FileEvidenceID == e.FileEvidenceID),
                session.Query<InstalledFileEvidence>().Where(f => f.FileEvidenceID == e.FileEvidenceID)));
        }

        private static void DeleteEvidenceRows<TLink, TFound>(XpoSession session, Func<TLink, int> titleOf, IQueryable<TLink> links, IQueryable<TFound> found)
        {
            List<TLink> linked = links.ToList();
            linked.ForEach(l => session.Delete(l));
            found.ToList().ForEach(f => session.Delete(f));
            ComplianceProcedures.ProcessAlertsForSoftwareTitles(session, linked.Select(titleOf).ToArray());
        }

        /// <summary>
        /// The CAL usage inventory: the servers on which inventory found access evidence accessed, the users and
        /// devices that accessed them, and the access evidence found.
        /// </summary>
        private static void RegisterCALUsage()
        {
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
                return session.Query<InstalledAccessEvidence>().ToList().Where(f => computers.ContainsKey(f.ComplianceComputerID))
                    .GroupBy(f => f.ComplianceComputerID)
                    .OrderBy(g => computers[g.Key].ComputerName)
                    .Select(g => new CALServerList
                    {
                        ComplianceComputerID = g.Key,
                        ServerName = computers[g.Key].ComputerName,
                        Domain = computers[g.Key].DomainName,
                        AccessingUsers = g.Where(f => f.ComplianceUserID.HasValue).Select(f => f.ComplianceUserID).Distinct().Count(),
                        AccessingDevices = g.Where(f => f.AccessingComplianceComputerID.HasValue).Select(f => f.AccessingComplianceComputerID).Distinct().Count()
                    }).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
                Dictionary<int, ComplianceUser> users = session.Query<ComplianceUser>().ToDictionary(u => u.ComplianceUserID);
                Dictionary<int, string> evidence = session.Query<AccessEvidence>().ToDictionary(e => e.AccessEvidenceID, e => e.Name);
                return session.Query<InstalledAccessEvidence>().ToList()
                    .Where(f => f.ComplianceUserID.HasValue && users.ContainsKey(f.ComplianceUserID.Value) && computers.ContainsKey(f.ComplianceComputerID))
                    .GroupBy(f => Tuple.Create(f.ComplianceUserID.Value, f.ComplianceComputerID))
                    .Select(g => new CALAccessingUserList
                    {
                        CALAccessingUserListKey = g.Key.Item1 + "/" + g.Key.Item2,
                        ComplianceUserID = g.Key.Item1,
                        UserName = users[g.Key.Item1].UserName,
                        UserDomain = users[g.Key.Item1].Domain,
                        ServerName = computers[g.Key.Item2].ComputerName,
                        AccessEvidence = NamesOf(g.Select(f => f.AccessEvidenceID), evidence)
                    }).OrderBy(u => u.UserName).ThenBy(u => u.ServerName).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
                Dictionary<int, string> evidence = session.Query<AccessEvidence>().ToDictionary(e => e.AccessEvidenceID, e => e.Name);
                return session.Query<InstalledAccessEvidence>().ToList()
                    .Where(f => f.AccessingComplianceComputerID.HasValue && computers.ContainsKey(f.AccessingComplianceComputerID.Value) && computers.ContainsKey(f.ComplianceComputerID))
                    .GroupBy(f => Tuple.Create(f.AccessingComplianceComputerID.Value, f.ComplianceComputerID))
                    .Select(g => new CALAccessingDeviceList
                    {
                        CALAccessingDeviceListKey = g.Key.Item1 + "/" + g.Key.Item2,
                        ComplianceComputerID = g.Key.Item1,
                        DeviceName = computers[g.Key.Item1].ComputerName,
                        ServerName = computers[g.Key.Item2].ComputerName,
                        AccessEvidence = NamesOf(g.Select(f => f.AccessEvidenceID), evidence)
                    }).OrderBy(d => d.DeviceName).ThenBy(d => d.ServerName).ToList();
            });
            XpoSession.RegisterView(session =>
            {
                ILookup<int, InstalledAccessEvidence> found = session.Query<InstalledAccessEvidence>().ToList().ToLookup(f => f.AccessEvidenceID);
                return session.Query<AccessEvidence>().ToList().Where(e => found.Contains(e.AccessEvidenceID)).OrderBy(e => e.Name).Select(e => new CALAccessEvidenceList
                {
                    AccessEvidenceID = e.AccessEvidenceID,
                    Name = e.Name,
                    Version = e.Version,
                    Edition = e.Edition,
                    Publisher = e.Publisher,
                    Servers = found[e.AccessEvidenceID].Select(f => f.ComplianceComputerID).Distinct().Count(),
                    AccessingUsers = found[e.AccessEvidenceID].Where(f => f.ComplianceUserID.HasValue).Select(f => f.ComplianceUserID).Distinct().Count(),
                    AccessingDevices = found[e.AccessEvidenceID].Where(f => f.AccessingComplianceComputerID.HasValue).Select(f => f.AccessingComplianceComputerID).Distinct().Count()
                }).ToList();
            });
        }

        /// <summary>
        /// The Oracle LMS audit evidence: the computers with installations of Oracle's applications (the hardware
        /// details), the Oracle applications with the number of computers they are installed on (the overview), both
        /// as the XML that the reports' style sheets turn into CSV; the archives that the batch process stored as documents;
        /// and the batch process executions still running.
        /// </summary>
        private static void RegisterOracleLms()
        {
            XpoSession.RegisterView(session => OracleComputers(session).Select(c => new OracleLmsListmodel
            {
                ComplianceComputerID = c.Key.ComplianceComputerID,
                ComputerName = c.Key.ComputerName,
                Domain = c.Key.DomainName,
                Applications = String.Join(", ", c.Value),
                NumberOfProcessors = c.Key.NumberOfProcessors,
                NumberOfCores = c.Key.NumberOfCores
            }).ToList());
            XpoSession.RegisterProcedure("GetOracleLMSHardwareDetails", (session, args) =>
                XmlResult("OracleLMSHardware", "Server", OracleComputers(session).Select(c => new[]
                {
                    Tuple.Create("ServerName", c.Key.ComputerName),
                    Tuple.Create("Domain", c.Key.DomainName),
                    Tuple.Create("Manufacturer", c.Key.ManufacturerNullable),
                    Tuple.Create("SerialNumber", c.Key.SerialNoNullable),
                    Tuple.Create("Processors", c.Key.NumberOfProcessors.ToString()),
                    Tuple.Create("Cores", c.Key.NumberOfCores.ToString()),
                    Tuple.Create("OracleApplications", String.Join(", ", c.Value))
                })));
            XpoSession.RegisterProcedure("GetOracleLMSOverview", (session, args) =>
                XmlResult("OracleLMSOverview", "Application", OracleComputers(session)
                    .SelectMany(c => c.Value.Select(application => Tuple.Create(application, c.Key.ComplianceComputerID)))
                    .GroupBy(p => p.Item1)
                    .OrderBy(g => g.Key)
                    .Select(g => new[]
                    {
                        Tuple.Create("Application", g.Key),
                        Tuple.Create("Computers", g.Select(p => p.Item2).Distinct().Count().ToString())
                    })));
            XpoSession.RegisterProcedure("GetOracleAuditEvidenceDocumentFile", (session, args) =>
                OracleLmsDocuments(session, Convert.ToString(ParameterValue(args, "@DocumentName")), null));
            XpoSession.RegisterProcedure("GetOracleAuditEvidenceDocumentFileScoped", (session, args) =>
                OracleLmsDocuments(session, Convert.ToString(ParameterValue(args, "@DocumentName")), Convert.ToInt32(ParameterValue(args, "@ComplianceOperatorID"))));
            XpoSession.RegisterView(session => session.Query<BatchProcessExecution>().Where(e => !e.EndDate.HasValue).ToList().Select(e => new BatchProcessPendingModel
            {
                BatchProcessExecutionID = e.BatchProcessExecutionID,
                BatchProcessTypeID = e.BatchProcessTypeID
            }).ToList());
        }

        /// <summary>
        /// The number of distinct computers by evidence.
        /// </summary>
        private static Dictionary<int, int> MatchesBy<T>(IEnumerable<T> found, Func<T, int> evidenceID, Func<T, int> computerID)
        {
            return found.GroupBy(evidenceID).ToDictionary(g => g.Key, g => g.Select(computerID).Distinct().Count());
        }

        private static int CountOf(Dictionary<int, int> counts, int key)
        {
            return counts.ContainsKey(key) ? counts[key] : 0;
        }

        /// <summary>
        /// The evidence of an evidence's related list (argument 0; 0 where it is not yet saved).
        /// </summary>
        private static int EvidenceID(object[] args)
        {
            return args[0] == null ? 0 : Convert.ToInt32(args[0]);
        }

        /// <summary>
        /// The computers with the IDs, by name.
        /// </summary>
        private static List<ComplianceComputer> ComputersWith(XpoSession session, IEnumerable<int> ids)
        {
            var wanted = new HashSet<int>(ids);
            return session.Query<ComplianceComputer>().ToList().Where(c => wanted.Contains(c.ComplianceComputerID)).OrderBy(c => c.ComputerName).ToList();
        }

        private static string NamesOf(IEnumerable<int> ids, Dictionary<int, string> names)
        {
            return String.Join(", ", ids.Distinct().Where(names.ContainsKey).Select(id => names[id]).OrderBy(n => n));
        }

        /// <summary>
        /// The alerts of the applications, as dbo.GetAlertsByApplicationIds gives them.
        /// </summary>
        private static List<IDictionary<string, object>> AlertsOfApplications(XpoSession session, IEnumerable<int> softwareTitleIDs)
        {
            var ids = new HashSet<int>(softwareTitleIDs);
            return AlertRows(session, a => a.SoftwareTitleIDNullable != null && ids.Contains(a.SoftwareTitleIDNullable.Value));
        }

        /// <summary>
        /// The computers with installations of applications whose publisher is Oracle, by name, each with the names of those applications.
        /// </summary>
        private static List<KeyValuePair<ComplianceComputer, List<string>>> OracleComputers(XpoSession session)
        {
            List<InstalledSoftware> installations = session.Query<InstalledSoftware>().ToList();
            Dictionary<int, string> oracleTitles = ApplicationsWith(session, installations.Select(i => i.SoftwareTitleID))
                .Where(t => t.Publisher != null && t.Publisher.StartsWith(c_OraclePublisher, StringComparison.OrdinalIgnoreCase))
                .ToDictionary(t => t.Title.SoftwareTitleID, t => t.Title.FullName);
            Dictionary<int, ComplianceComputer> computers = session.Query<ComplianceComputer>().ToDictionary(c => c.ComplianceComputerID);
            return installations.Where(i => oracleTitles.ContainsKey(i.SoftwareTitleID) && computers.ContainsKey(i.ComplianceComputerID))
                .GroupBy(i => i.ComplianceComputerID)
                .Select(g => new KeyValuePair<ComplianceComputer, List<string>>(computers[g.Key], g.Select(i => oracleTitles[i.SoftwareTitleID]).Distinct().OrderBy(n => n).ToList()))
                .OrderBy(p => p.Key.ComputerName)
                .ToList();
        }

        /// <summary>
        /// The one row of one column that a FOR XML query returns: a root element holding an element for each row,
        /// which holds an element for each column.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> XmlResult(string root, string row, IEnumerable<Tuple<string, string>[]> rows)
        {
            var xml = new StringBuilder("<" + root + ">");
            foreach (Tuple<string, string>[] columns in rows)
            {
                xml.Append("<" + row + ">");
                foreach (Tuple<string, string> column in columns)
                {
                    xml.Append("<" + column.Item1 + ">" + SecurityElement.Escape(column.Item2 ?? String.Empty) + "</" + column.Item1 + ">");
                }
                xml.Append("</" + row + ">");
            }
            xml.Append("</" + root + ">");
            return new[] { (IDictionary<string, object>)new Dictionary<string, object> { { "XML", xml.ToString() } } };
        }

        /// <summary>
        /// The value of the named parameter among a procedure's arguments.
        /// </summary>
        private static object ParameterValue(object[] args, string name)
        {
            DatabaseParameter parameter = args.OfType<DatabaseParameter>().FirstOrDefault(p => p.Name == name);
            if (parameter == null)
            {
                throw new ArgumentException("The parameter " + name + " is missing.", "args");
            }
            return parameter.Value;
        }

        /// <summary>
        /// The Oracle LMS audit evidence archives of the name (of the operator, where one is given), the latest first.
        /// </summary>
        private static IEnumerable<IDictionary<string, object>> OracleLmsDocuments(XpoSession session, string documentName, int? complianceOperatorID)
        {
            return session.Query<Document>().ToList()
                .Where(d => d.IsOracleLMS && d.DocumentName == documentName && (!complianceOperatorID.HasValue || d.ComplianceOperatorID == complianceOperatorID.Value))
                .OrderByDescending(d => d.AttachDate)
                .Select(d => (IDictionary<string, object>)new Dictionary<string, object>
                {
                    { "DocumentID", d.DocumentID },
                    { "DocumentName", d.DocumentName },
                    { "DocumentFile", d.DocumentFile },
                    { "ComplianceOperatorID", d.ComplianceOperatorID },
                    { "IsOracleLMS", d.IsOracleLMS },
                    { "AttachDate", d.AttachDate }
                }).ToList();
        }
    }
}
