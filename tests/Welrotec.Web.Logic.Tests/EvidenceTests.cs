/*
 * Integration tests cover the evidence services: installer, access and file evidence, WMI evidence
 * search, LMS audit evidence with its zip download and batch request, CAL usage inventory, and the
 * language lookup. Each test opens an admin request, creates applications through NewApplication
 * and computers through Computer, and stores installed-evidence rows straight into the session
 * with Store. Evidence is then edited, listed, searched, checked for duplicates and deleted
 * through the services and strategies. The last two tests move evidence between the unrecognized,
 * assigned, inactive and ignored lists. Session resolves the session from the database layer on
 * each call, and the helpers keep no state of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Ionic.Zip;
using Welrotec.BatchProcessing.Data;
using Welrotec.MessageQueue;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.AccessEvidence;
using Welrotec.Web.Logic.Services.CALUsageInventory;
using Welrotec.Web.Logic.Services.FileEvidence;
using Welrotec.Web.Logic.Services.InstallerEvidence;
using Welrotec.Web.Logic.Services.OracleLmsAuditEvidence;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class EvidenceTests
    {
        /// <summary>
        /// Rights for the tests that create and modify applications; the tests that make no
        /// application pass none.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify" };

        [Fact]
        public void InstallerEvidenceIsEditedListedSearchedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IInstallerEvidenceService evidence = WebHost.Resolve<ILogic>().InstallerEvidence;
                // Two applications by the same publisher let the installer evidence be assigned to
                // both, which the alert count below depends on.
                ApplicationEditModel app = NewApplication("Setup Corp", "Setup Writer", "1"), suite = NewApplication("Setup Corp", "Setup Suite", "1");
                // An empty model from the service is filled and saved; the save sets
                // InstallerEvidenceId, which every later step uses as the key.
                InstallerEvidencePropertiesModel setup = evidence.GetEmptyInstallerEvidenceForEdit();
                setup.Name = "Setup Writer Installer";
                setup.Version = "1.0";
                setup.Type = 1;
                evidence.SaveEvidence(setup);
                // This second evidence is never installed on a computer and is later expected
                // among the inactive evidence.
                InstallerEvidencePropertiesModel tools = evidence.GetEmptyInstallerEvidenceForEdit();
                tools.Name = "Setup Writer Tools";
                evidence.SaveEvidence(tools);
                ComplianceComputer pc = Computer("SETUP-PC1");
                // The installed row on SETUP-PC1 makes the first evidence discovered with one
                // match.
                Store(new InstalledInstallerEvidence { ComplianceComputerID = pc.ComplianceComputerID, InstallerEvidenceID = setup.InstallerEvidenceId });

                InstallerEvidencePropertiesModel loaded = evidence.GetInstallerEvidenceForEdit(setup.InstallerEvidenceId);
                loaded.Publisher = "Setup Corp";
                loaded.Applications.Added.Add(app.SoftwareTitleID);
                loaded.Applications.Added.Add(suite.SoftwareTitleID);
                evidence.SaveEvidence(loaded);

                loaded = evidence.GetInstallerEvidenceForEdit(setup.InstallerEvidenceId);
                // Active, Assigned and Source come back as display texts, Yes, Yes and Local, not
                // as flags.
                Assert.Equal(new[] { "Setup Writer Installer", "Setup Corp", "Yes", "Yes", "Local" }, new[] { loaded.Name, loaded.Publisher, loaded.Active, loaded.Assigned, loaded.Source });
                // After the save with two applications, two alerts naming them are expected, and
                // deleting the evidence must bring the count back to zero; the lambda reruns the
                // query on each call.
                Func<int> overlapAlerts = () => Session().Query<Alert>().Count(a => a.SoftwareTitleIDNullable == app.SoftwareTitleID || a.SoftwareTitleIDNullable == suite.SoftwareTitleID);
                Assert.Equal(2, overlapAlerts());
                // Full names join publisher, product and version and come sorted, so Setup Suite
                // comes before Setup Writer.
                Assert.Equal(new[] { "Setup Corp Setup Suite 1", "Setup Corp Setup Writer 1" }, evidence.GetApplications(setup.InstallerEvidenceId, new ListChanges<int>()).Select(a => a.FullName));
                Assert.Equal(new[] { "SETUP-PC1" }, evidence.GetComputers(setup.InstallerEvidenceId).Select(c => c.ComputerName));
                Assert.Contains(evidence.GetDiscoveredInstallerEvidence(), e => e.InstallerEvidenceId == setup.InstallerEvidenceId && e.Matches == 1);
                Assert.Contains(evidence.GetInactiveInstallerEvidence(), e => e.InstallerEvidenceId == tools.InstallerEvidenceId);
                // The product's licence is refused, so the search is not narrowed to evidence found on computers.
                Assert.Equal(new[] { "Setup Writer Installer", "Setup Writer Tools" }, evidence.SearchForInstallerEvidence("setup writer").Select(e => e.Name));
                // Name and publisher match regardless of case, and the ID 0 excludes no record, so
                // the evidence just saved counts as existing.
                Assert.True(evidence.IsInstallerEvidenceNameExists("SETUP WRITER INSTALLER", 0, "1.0", "setup corp", 1));
                // Passing the evidence's own ID leaves it out of the check, so the same values are
                // no longer taken.
                Assert.False(evidence.IsInstallerEvidenceNameExists("Setup Writer Installer", setup.InstallerEvidenceId, "1.0", "Setup Corp", 1));
                var general = new ApplicationEditModel();
                // The general information is written into the model passed in; its Name joins the
                // evidence name and version, giving Setup Writer Installer 1.0.
                evidence.GetInstallerEvidenceGeneralInformation(setup.InstallerEvidenceId, general);
                Assert.Equal("Setup Writer Installer 1.0", general.Name);

                // The tools evidence is marked UpdatedByARL before the bulk delete, and the next
                // assertion expects that delete to keep it while removing the other one.
                Session().GetObjectByKey<InstallerEvidence>(tools.InstallerEvidenceId).UpdatedByARL = true;
                evidence.DeleteInstallerEvidence(new[] { setup.InstallerEvidenceId, tools.InstallerEvidenceId });
                Assert.Equal(new[] { tools.InstallerEvidenceId }, evidence.GetAllInstallerEvidence().Where(e => e.Name.StartsWith("Setup Writer")).Select(e => e.InstallerEvidenceId));
                // The deleted evidence keeps no application or computer links.
                Assert.Empty(evidence.GetApplications(setup.InstallerEvidenceId, new ListChanges<int>()));
                Assert.Empty(evidence.GetComputers(setup.InstallerEvidenceId));
                Assert.Equal(0, overlapAlerts());
            }
        }

        [Fact]
        public void AccessEvidenceIsEditedListedSearchedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IAccessEvidenceService evidence = WebHost.Resolve<ILogic>().AccessEvidence;
                ApplicationEditModel app = NewApplication("Remote Corp", "Remote Desk", "2");
                AccessEvidencePropertiesModel desk = evidence.GetEmptyAccessEvidenceForEdit();
                desk.Name = "Remote Desk Client";
                desk.Edition = "Pro";
                evidence.SaveEvidence(desk);
                AccessEvidencePropertiesModel web = evidence.GetEmptyAccessEvidenceForEdit();
                web.Name = "Remote Desk Web";
                evidence.SaveEvidence(web);
                ComplianceComputer server = Computer("REMOTE-SRV");
                // The installed row on REMOTE-SRV makes the desk evidence discovered, while the
                // web evidence stays inactive.
                Store(new InstalledAccessEvidence { ComplianceComputerID = server.ComplianceComputerID, AccessEvidenceID = desk.AccessEvidenceId });

                AccessEvidencePropertiesModel loaded = evidence.GetAccessEvidenceForEdit(desk.AccessEvidenceId);
                loaded.Version = "2.0";
                loaded.Applications.Added.Add(app.SoftwareTitleID);
                evidence.SaveEvidence(loaded);

                loaded = evidence.GetAccessEvidenceForEdit(desk.AccessEvidenceId);
                // The version changed on the reloaded model and the edition set at creation both
                // come through the save.
                Assert.Equal(new[] { "Remote Desk Client", "2.0", "Pro", "Yes", "Yes", "Local" }, new[] { loaded.Name, loaded.Version, loaded.Edition, loaded.Active, loaded.Assigned, loaded.Source });
                Assert.Equal(new[] { "Remote Corp Remote Desk 2" }, evidence.GetApplications(desk.AccessEvidenceId, new ListChanges<int>()).Select(a => a.FullName));
                Assert.Equal(new[] { "REMOTE-SRV" }, evidence.GetComputers(desk.AccessEvidenceId).Select(c => c.ComputerName));
                Assert.Contains(evidence.GetDiscoveredAccessEvidence(), e => e.AccessEvidenceId == desk.AccessEvidenceId);
                Assert.Contains(evidence.GetInactiveAccessEvidence(), e => e.AccessEvidenceId == web.AccessEvidenceId);
                // The search ignores case and returns the names sorted.
                Assert.Equal(new[] { "Remote Desk Client", "Remote Desk Web" }, evidence.SearchForAccessEvidence("remote desk").Select(e => e.Name));
                // With ID 0 nothing is left out, and both name and edition match regardless of
                // case, so PRO finds Pro.
                Assert.True(evidence.IsAccessEvidenceNameExists("remote desk client", 0, "2.0", "", "PRO"));
                Assert.False(evidence.IsAccessEvidenceNameExists("Remote Desk Client", desk.AccessEvidenceId, "2.0", "", "Pro"));
                var general = new ApplicationEditModel();
                evidence.GetAccessEvidenceGeneralInformation(desk.AccessEvidenceId, general);
                Assert.Equal(new[] { "Remote Desk Client 2.0", "Pro" }, new[] { general.Name, general.Edition });

                // Here deletion goes through the persistence strategy, once for a list and once
                // for a single ID, and the checks after cover both.
                WebHost.Resolve<AccessEvidencePersistenceStrategy>().DeleteMultiple(new[] { desk.AccessEvidenceId });
                WebHost.Resolve<AccessEvidencePersistenceStrategy>().Delete(web.AccessEvidenceId);
                Assert.DoesNotContain(evidence.GetAllAccessEvidence(), e => e.Name.StartsWith("Remote Desk"));
                Assert.Empty(evidence.GetApplications(desk.AccessEvidenceId, new ListChanges<int>()));
                Assert.Empty(evidence.GetComputers(desk.AccessEvidenceId));
            }
        }

        [Fact]
        public void FileEvidenceIsEditedListedSearchedAndDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IFileEvidenceService evidence = WebHost.Resolve<ILogic>().FileEvidence;
                ApplicationEditModel app = NewApplication("Filer Corp", "Filer", "3");
                FileEvidencePropertiesModel exe = evidence.GetEmptyFileEvidenceForEdit();
                // New file evidence starts with the language code 127, which the language lookup
                // lists first as Language Neutral.
                Assert.Equal("127", exe.Language);
                exe.FileName = "filer.exe";
                exe.Company = "Filer Corp";
                exe.Size = 2048;
                evidence.SaveEvidence(exe);
                FileEvidencePropertiesModel dll = evidence.GetEmptyFileEvidenceForEdit();
                dll.FileName = "filer.dll";
                evidence.SaveEvidence(dll);
                ComplianceComputer pc = Computer("FILER-PC");
                Store(new InstalledFileEvidence { ComplianceComputerID = pc.ComplianceComputerID, FileEvidenceID = exe.FileEvidenceId });

                FileEvidencePropertiesModel loaded = evidence.GetFileEvidenceForEdit(exe.FileEvidenceId);
                loaded.Version = "3.0";
                loaded.Language = "1033";
                // File evidence links applications together with an existence rule, so Added takes
                // change models rather than bare IDs.
                loaded.Applications.Added.Add(new FileEvidenceApplicationChangesModel { SoftwareTitleID = app.SoftwareTitleID, ExistenceRule = 1 });
                evidence.SaveEvidence(loaded);

                loaded = evidence.GetFileEvidenceForEdit(exe.FileEvidenceId);
                Assert.Equal(new[] { "filer.exe", "3.0", "1033", "Yes", "Yes" }, new[] { loaded.FileName, loaded.Version, loaded.Language, loaded.Active, loaded.Assigned });
                // Each application is shown with its rule after a colon, so Filer Corp Filer 3
                // with rule 1 gives Filer Corp Filer 3:1.
                Assert.Equal(new[] { "Filer Corp Filer 3:1" }, evidence.GetApplications(exe.FileEvidenceId, new ListChanges<int, FileEvidenceApplicationChangesModel>()).Select(a => a.FullName + ":" + a.ExistenceRule));
                Assert.Equal(new[] { "FILER-PC" }, evidence.GetComputers(exe.FileEvidenceId).Select(c => c.ComputerName));
                // The discovered list also carries the size saved at creation, 2048.
                Assert.Contains(evidence.GetDiscoveredFileEvidence(), e => e.FileEvidenceId == exe.FileEvidenceId && e.Size == 2048);
                Assert.Contains(evidence.GetInactiveFileEvidence(), e => e.FileEvidenceId == dll.FileEvidenceId);
                // The text filer. matches both files, and the results come sorted by name, dll
                // before exe.
                Assert.Equal(new[] { "filer.dll", "filer.exe" }, evidence.SearchForFileEvidence("filer.").Select(e => e.FileName));
                // Size takes part in the match: the same name, version and company exist with size
                // 2048 but not with 1024, while name and company still ignore case.
                Assert.True(evidence.IsFileEvidenceNameExists("FILER.EXE", 0, "3.0", "filer corp", "", 2048));
                Assert.False(evidence.IsFileEvidenceNameExists("filer.exe", 0, "3.0", "Filer Corp", "", 1024));
                var general = new ApplicationEditModel();
                evidence.GetFileEvidenceGeneralInformation(exe.FileEvidenceId, general);
                // The publisher in the general information comes from the evidence's company.
                Assert.Equal(new[] { "filer.exe 3.0", "Filer Corp" }, new[] { general.Name, general.Publisher });

                evidence.DeleteFileEvidence(new[] { exe.FileEvidenceId, dll.FileEvidenceId });
                Assert.DoesNotContain(evidence.GetAllFileEvidence(), e => e.Name.StartsWith("filer."));
                Assert.Empty(evidence.GetApplications(exe.FileEvidenceId, new ListChanges<int, FileEvidenceApplicationChangesModel>()));
                Assert.Empty(evidence.GetComputers(exe.FileEvidenceId));
            }
        }

        [Fact]
        public void WMIEvidenceIsSearched()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // Both rows share the word Wimble; the search wimble con must pick out only the
                // console, regardless of case.
                Store(new WMIEvidence { DisplayName = "Wimble Agent", Version = "4" }, new WMIEvidence { DisplayName = "Wimble Console", Version = "5" });

                Assert.Equal(new[] { "Wimble Console 5" }, WebHost.Resolve<ILogic>().WMIEvidence.SearchForWMIEvidence("wimble con").Select(e => e.DisplayName + " " + e.Version));
            }
        }

        [Fact]
        public void OracleLmsAuditEvidenceIsListedRequestedAndZipped()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IOracleLmsAuditEvidenceService oracle = WebHost.Resolve<ILogic>().OracleLmsAuditEvidence;
                ApplicationEditModel database = NewApplication("Oracle", "Oracle Database LMS", "19c");
                ApplicationEditModel other = NewApplication("Other Corp", "Other LMS", "1");
                // The computers are created out of name order, so the listing's sort by name shows
                // in the result.
                ComplianceComputer[] servers = { Computer("LMS-DB2"), Computer("LMS-DB1") };
                Store(servers.Select(s => new InstalledSoftware { SoftwareTitleID = database.SoftwareTitleID, ComplianceComputerID = s.ComplianceComputerID }).ToArray());
                // The second application sits on LMS-DB2 (servers[0]) but must not show in that
                // server's Applications text.
                Store(new InstalledSoftware { SoftwareTitleID = other.SoftwareTitleID, ComplianceComputerID = servers[0].ComplianceComputerID });

                Assert.Equal(new[] { "LMS-DB1", "LMS-DB2" }, oracle.GetAllOracleLmsAuditEvidence().Where(c => c.ComputerName.StartsWith("LMS-")).Select(c => c.ComputerName));
                Assert.Equal("Oracle Oracle Database LMS 19c", oracle.GetAllOracleLmsAuditEvidence().First(c => c.ComputerName == "LMS-DB2").Applications);

                // With no stored archive yet, the download holds only the detail and overview CSV
                // files built from the installations.
                OracleLmsFile file = oracle.GetOracleLMSAuditEvidence();
                Assert.Equal("OracleLMSEvidence.zip", file.Name);
                Dictionary<string, string> entries = Entries(file.File);
                Assert.Equal(new[] { "ORCL_DETAIL.csv", "ORCL_OVERVIEW.csv" }, entries.Keys.OrderBy(k => k));
                // The detail row for LMS-DB1 quotes every field, and the overview counts two
                // installations of the application, one per server.
                Assert.Contains("\"LMS-DB1\",\"\",\"\",\"\",\"0\",\"0\",\"Oracle Oracle Database LMS 19c\"", entries["ORCL_DETAIL.csv"]);
                Assert.Contains("\"Oracle Oracle Database LMS 19c\",\"2\"", entries["ORCL_OVERVIEW.csv"]);

                // The archive that the batch process stored for the operator is the zip's base.
                var archive = new ZipFile();
                // The archive holds a single entry, which must then appear in the download
                // alongside the two generated files.
                archive.AddEntry("ORCL_INSTANCES.csv", "instance");
                var stream = new MemoryStream();
                archive.Save(stream);
                var attached = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                // The LMS flag and the operator ID on this document are what the download is
                // expected to pick up as its base.
                Store(new Document { DocumentName = "OracleLMSAuditEvidence.zip", DocumentFile = stream.ToArray(), IsOracleLMS = true, ComplianceOperatorID = 1, AttachDate = attached });
                Assert.Equal(new[] { "ORCL_DETAIL.csv", "ORCL_INSTANCES.csv", "ORCL_OVERVIEW.csv" }, Entries(oracle.GetOracleLMSAuditEvidence().File).Keys.OrderBy(k => k));

                // Before any request, nothing is pending.
                Assert.False(oracle.HasPendingLMSReportGeneration());
                Guid request = oracle.RequestLMSReportGeneration();
                // The request is found on the incoming batch queue by the task ID it returned, and
                // must carry task type 41 and the operator ID as the string 1.
                BatchProcessMessage message = QueueFactory.Instance.GetMessages<BatchProcessMessage>("fnmsBatchProcessIncoming").Single(m => m.TaskID == request);
                Assert.Equal(new object[] { 41, "1" }, new object[] { message.TaskTypeID, message["OperatorId"] });
                // After the request and a started execution of type 41 for admin, the status is
                // expected to show a pending report, an unscoped user and a last completed time.
                Store(new BatchProcessExecution { BatchProcessTypeID = 41, OperatorLogin = "admin", StartTime = DateTime.UtcNow });
                OracleLmsStatusModel status = oracle.GetOracleLmsStatus();
                Assert.True(status.HasPendingReport && status.IsUnscopedUser);
                Assert.NotNull(status.LastCompleted);
            }
        }

        [Fact]
        public void CALUsageInventoryListsServersUsersDevicesAndEvidence()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ICALUsageInventoryService cal = WebHost.Resolve<ILogic>().CALUsageInventory;
                var evidence = WebHost.Resolve<ILogic>().AccessEvidence;
                AccessEvidencePropertiesModel mail = evidence.GetEmptyAccessEvidenceForEdit();
                mail.Name = "CAL Mail Access";
                evidence.SaveEvidence(mail);
                AccessEvidencePropertiesModel files = evidence.GetEmptyAccessEvidenceForEdit();
                files.Name = "CAL File Access";
                evidence.SaveEvidence(files);
                ComplianceComputer server = Computer("CAL-SRV"), laptop = Computer("CAL-LAPTOP");
                // The user is saved before the installed rows, which refer to its
                // ComplianceUserID.
                var user = new ComplianceUser { UserName = "caluser", Domain = "CORP" };
                Store(user);
                // Only the mail row names an accessing computer, so the laptop counts as a device
                // for mail access alone and the file access row adds a user but no device.
                Store(new InstalledAccessEvidence { ComplianceComputerID = server.ComplianceComputerID, AccessEvidenceID = mail.AccessEvidenceId, ComplianceUserID = user.ComplianceUserID, AccessingComplianceComputerID = laptop.ComplianceComputerID },
                    new InstalledAccessEvidence { ComplianceComputerID = server.ComplianceComputerID, AccessEvidenceID = files.AccessEvidenceId, ComplianceUserID = user.ComplianceUserID });

                // The server line reads name:users:devices, so one user and one device reach
                // CAL-SRV.
                Assert.Equal("CAL-SRV:1:1", cal.GetCALUsageInventoryServerList("cal-srv").Select(s => s.ServerName + ":" + s.AccessingUsers + ":" + s.AccessingDevices).Single());
                // The user's evidence names are joined with a comma in sorted order, File before
                // Mail.
                Assert.Equal("caluser@CAL-SRV:CAL File Access, CAL Mail Access", cal.GetCALUsageInventoryAccessingUserList("caluser").Select(u => u.UserName + "@" + u.ServerName + ":" + u.AccessEvidence).Single());
                Assert.Equal("CAL-LAPTOP@CAL-SRV:CAL Mail Access", cal.GetCALUsageInventoryAccessingDeviceList("cal-laptop").Select(d => d.DeviceName + "@" + d.ServerName + ":" + d.AccessEvidence).Single());
                ApplicationEditModel app = NewApplication("CAL Corp", "CAL Mail", "1");
                evidence.AssignAccessEvidenceToApplication(new[] { mail.AccessEvidenceId }, new[] { app.SoftwareTitleID });
                // Once assigned to the application, the mail evidence is the only access evidence
                // linked to that title, shown as ID:name.
                Assert.Equal(mail.AccessEvidenceId + ":CAL Mail Access", cal.GetAccessEvindecesLinkedToSoftwareTitle(app.SoftwareTitleID).Select(e => e.Key + ":" + e.Value).Single());
                // Each line reads name:servers:users:devices, so file access has no accessing
                // device while mail access has one.
                Assert.Equal(new[] { "CAL File Access:1:1:0", "CAL Mail Access:1:1:1" }, cal.GetCALUsageInventoryAccessingEvidenceList("cal").Where(e => e.Name.StartsWith("CAL ")).Select(e => e.Name + ":" + e.Servers + ":" + e.AccessingUsers + ":" + e.AccessingDevices));
            }
        }

        [Fact]
        public void TheLanguageDropDownListsTheLanguagesByCode()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var languages = WebHost.Resolve<LanguageValueRangeLookupStrategy>();
                // Lookup is called with a null context even though SupportsContextFreeLookup is
                // false; keys are language codes held as strings.
                IList<KeyValuePair<object, string>> entries = languages.Lookup(null);

                Assert.False(languages.SupportsContextFreeLookup);
                // The neutral entry, code 127, must come first, while the other languages are only
                // checked for presence.
                Assert.Equal(new KeyValuePair<object, string>("127", "Language Neutral"), entries.First());
                Assert.Contains(new KeyValuePair<object, string>("1033", "English (United States)"), entries);
                Assert.Contains(new KeyValuePair<object, string>("1031", "German (Germany)"), entries);
            }
        }

        [Fact]
        public void AssigningEvidenceMovesItFromUnassignedToAssignedAndUnassigningMovesItBack()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                ApplicationEditModel app = NewApplication("Assign Corp", "Assignable", "1");
                ComplianceComputer pc = Computer("ASSIGN-PC");
                // Each evidence is created local with Ignored set to 1 and is installed on
                // ASSIGN-PC, and all three are expected to start among the unrecognized evidence.
                var installer = new InstallerEvidencePropertiesModel { Name = "Assignable Installer", IsLocal = true, Ignored = 1 };
                logic.InstallerEvidence.SaveEvidence(installer);
                var access = new AccessEvidencePropertiesModel { Name = "Assignable Access", IsLocal = true, Ignored = 1 };
                logic.AccessEvidence.SaveEvidence(access);
                var file = new FileEvidencePropertiesModel { FileName = "assignable.exe", IsLocal = true, Ignored = 1, Language = "127" };
                logic.FileEvidence.SaveEvidence(file);
                // The explicit type argument lets rows of two types share one params array.
                Store<object>(new InstalledInstallerEvidence { ComplianceComputerID = pc.ComplianceComputerID, InstallerEvidenceID = installer.InstallerEvidenceId },
                    new InstalledAccessEvidence { ComplianceComputerID = pc.ComplianceComputerID, AccessEvidenceID = access.AccessEvidenceId });
                Store(new InstalledFileEvidence { ComplianceComputerID = pc.ComplianceComputerID, FileEvidenceID = file.FileEvidenceId });
                // The names from the three unrecognized lists are merged and filtered on the
                // Assignable prefix regardless of case, which also catches assignable.exe.
                Func<string[]> unrecognized = () => logic.InstallerEvidence.GetUnrecognizedInstallerEvidence().Select(e => e.Name)
                    .Concat(logic.AccessEvidence.GetUnrecognizedAccessEvidence().Select(e => e.Name))
                    .Concat(logic.FileEvidence.GetUnrecognizedFileEvidence().Select(e => e.Name))
                    .Where(n => n.StartsWith("Assignable", StringComparison.OrdinalIgnoreCase)).ToArray();
                Assert.Equal(3, unrecognized().Length);

                logic.InstallerEvidence.AssignInstallerEvidenceToApplication(new[] { installer.InstallerEvidenceId }, new[] { app.SoftwareTitleID });
                logic.AccessEvidence.AssignAccessEvidenceToApplication(new[] { access.AccessEvidenceId }, new[] { app.SoftwareTitleID });
                logic.FileEvidence.AssignFileEvidenceToApplication(new[] { file.FileEvidenceId }, new[] { app.SoftwareTitleID });

                // Once each is assigned to the application, none is unrecognized.
                Assert.Empty(unrecognized());
                // Each service shows the assignment in its own form: a flag in the installer list,
                // a Yes text for access evidence, and the linked application for file evidence.
                Assert.True(logic.InstallerEvidence.GetAllInstallerEvidence().Single(e => e.InstallerEvidenceId == installer.InstallerEvidenceId).Assigned);
                Assert.Equal("Yes", logic.AccessEvidence.GetAccessEvidenceForEdit(access.AccessEvidenceId).Assigned);
                Assert.Equal(new[] { "Assign Corp Assignable 1" }, logic.FileEvidence.GetApplications(file.FileEvidenceId, new ListChanges<int, FileEvidenceApplicationChangesModel>()).Select(a => a.FullName));

                logic.InstallerEvidence.UnassignEvidence(new[] { installer.InstallerEvidenceId });
                logic.AccessEvidence.UnassignEvidence(new[] { access.AccessEvidenceId });
                logic.FileEvidence.UnassignEvidence(new[] { file.FileEvidenceId });

                // Unassigning brings all three back; the ordinal sort puts the uppercase names
                // before assignable.exe, since A (65) sorts below a (97).
                Assert.Equal(new[] { "Assignable Access", "Assignable Installer", "assignable.exe" }, unrecognized().OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void IgnoredEvidenceLeavesTheListsUntilRecovered()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                var installer = new InstallerEvidencePropertiesModel { Name = "Ignorable Installer", IsLocal = true, Ignored = 1 };
                logic.InstallerEvidence.SaveEvidence(installer);
                var access = new AccessEvidencePropertiesModel { Name = "Ignorable Access", IsLocal = true, Ignored = 1 };
                logic.AccessEvidence.SaveEvidence(access);
                var file = new FileEvidencePropertiesModel { FileName = "ignorable.exe", IsLocal = true, Ignored = 1, Language = "127" };
                logic.FileEvidence.SaveEvidence(file);
                // The lists of the three services are merged and filtered on the Ignorable prefix,
                // so evidence from other tests does not count.
                Func<string[]> inactive = () => logic.InstallerEvidence.GetInactiveInstallerEvidence().Select(e => e.Name)
                    .Concat(logic.AccessEvidence.GetInactiveAccessEvidence().Select(e => e.Name))
                    .Concat(logic.FileEvidence.GetInactiveFileEvidence().Select(e => e.Name))
                    .Where(n => n.StartsWith("Ignorable", StringComparison.OrdinalIgnoreCase)).ToArray();
                Func<string[]> ignored = () => logic.InstallerEvidence.GetIgnoredInstallerEvidence().Select(e => e.Name)
                    .Concat(logic.AccessEvidence.GetIgnoredAccessEvidence().Select(e => e.Name))
                    .Concat(logic.FileEvidence.GetIgnoredFileEvidence().Select(e => e.Name))
                    .Where(n => n.StartsWith("Ignorable", StringComparison.OrdinalIgnoreCase)).ToArray();

                // Ignoring is expected to take all three out of the inactive lists into the
                // ignored lists, and out of the installer search.
                logic.InstallerEvidence.IgnoreEvidence(new[] { installer.InstallerEvidenceId });
                logic.AccessEvidence.IgnoreEvidence(new[] { access.AccessEvidenceId });
                logic.FileEvidence.IgnoreEvidence(new[] { file.FileEvidenceId });

                Assert.Empty(inactive());
                Assert.Equal(3, ignored().Length);
                Assert.DoesNotContain(logic.InstallerEvidence.SearchForInstallerEvidence("ignorable"), e => e.InstallerEvidenceID == installer.InstallerEvidenceId);

                // Recovering reverses it: all three are inactive again and none is ignored.
                logic.InstallerEvidence.RecoverEvidence(new[] { installer.InstallerEvidenceId });
                logic.AccessEvidence.RecoverEvidence(new[] { access.AccessEvidenceId });
                logic.FileEvidence.RecoverEvidence(new[] { file.FileEvidenceId });

                Assert.Equal(3, inactive().Length);
                Assert.Empty(ignored());
            }
        }

        /// <summary>
        /// Creates an application through the application edit strategy and loads it back.
        /// </summary>
        private static ApplicationEditModel NewApplication(string publisher, string product, string version)
        {
            // The Name is product and version joined by a space; saving fills SoftwareTitleID,
            // which the reload then uses as its key.
            var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
            ApplicationEditModel model = strategy.LoadEmpty();
            model.Publisher = publisher;
            model.Product = product;
            model.Version = version;
            model.Name = product + " " + version;
            strategy.Save(model);
            return strategy.Load(model.SoftwareTitleID);
        }

        private static XpoSession Session()
        {
            // The session is resolved again on every call, not kept in a field, so each use goes
            // through the database layer of the current request.
            return WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
        }

        /// <summary>
        /// Stores rows that inventory reports (no job of the program makes them).
        /// </summary>
        private static void Store<T>(params T[] rows)
        {
            // Rows are saved one by one in argument order, and an empty call saves nothing.
            foreach (T row in rows)
            {
                Session().Save(row);
            }
        }

        private static ComplianceComputer Computer(string name)
        {
            // Saving through Store fills ComplianceComputerID, which callers use to link installed
            // rows to the computer.
            var computer = new ComplianceComputer { ComputerName = name };
            Store(computer);
            return computer;
        }

        /// <summary>
        /// The entries of a zip file by name, with their text.
        /// </summary>
        private static Dictionary<string, string> Entries(byte[] zip)
        {
            // The zip is read from a memory stream and disposed once the dictionary is built;
            // ToDictionary extracts every entry eagerly, before that disposal.
            using (ZipFile file = ZipFile.Read(new MemoryStream(zip)))
            {
                return file.Entries.ToDictionary(e => e.FileName, e =>
                {
                    var text = new MemoryStream();
                    // Each entry is extracted into its own stream and decoded as UTF-8; two
                    // entries with the same name would make ToDictionary throw.
                    e.Extract(text);
                    return Encoding.UTF8.GetString(text.ToArray());
                });
            }
        }
    }
}
