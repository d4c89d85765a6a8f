/*
 * Integration tests for the Oracle instance logic. Each test opens a request through
 * WebHost.BeginRequest as an operator with the given rights. It stores its fixture rows through
 * the XPO session or the application edit strategy, then works through the services resolved from
 * the container: the edit persistence strategy, ILogic.OracleInstance, the lookup strategies and
 * the feature usage DB client. It reads back what it saved, including the change history. Rows are
 * named with a prefix of their own test, and most assertions select by those names or by the IDs
 * just created, so rows left by other tests stay out of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.OracleTransparency;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Applications;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.OracleInstance;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class OracleInstanceTests
    {
        /// <summary>
        /// The create and modify rights on applications that the editing tests pass to
        /// BeginRequest. The drop-down test opens its request without them, as it only reads.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify" };

        [Fact]
        public void AnOracleInstanceIsLoadedForEditAndUpdatedWithItsHistory()
        {
            // All resolving and saving happens inside this using block, after the request has
            // begun.
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<OracleInstanceEditPersistenceStrategy>();
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                // Both instances share one application title but get separate computers. The
                // second instance is only there to show that edits and history stay with their own
                // instance.
                int database = NewApplication("Database Edit");
                Instance orcl = NewInstance("EDITORCL", "ora-edit1", database, 1);
                Instance test = NewInstance("EDITTEST", "ora-edit2", database, 1);
                // The agent instance exists only to give orcl an EnterpriseManagerInstanceID. orcl
                // is saved again so that the load below sees the link, and the agent's computer
                // name is expected back as EnterpriseManagerHostName.
                orcl.EnterpriseManagerInstanceID = NewInstance("EDITAGENT", "oem-edit", database, 1).InstanceID;
                Session().Save(orcl);

                // orcl is loaded and saved through the persistence strategy, while test goes
                // through GetOracleInstance and SaveOracleInstance on the service. The reads at
                // the end use the service for both, so the two paths must store the same fields.
                OracleInstanceEditModel model = strategy.Load(orcl.InstanceID);
                Assert.Equal("ora-edit1", model.Computer);
                Assert.Equal("oem-edit", model.EnterpriseManagerHostName);
                // NewApplication sets the publisher to "Oracle" and the name to "Database Edit".
                // The expected Application is those two joined by a space.
                Assert.Equal("Oracle Database Edit", model.Application);
                model.BusinessApplication = "Payroll";
                // Environment key 1 is checked only through the Environment's ValueRange, where it
                // must map to "Production". Role key 2 is compared as a number.
                model.Environment.Key = 1;
                model.Role.Key = 2;
                strategy.Save(model);
                OracleInstanceEditModel other = instances.GetOracleInstance(test.InstanceID);
                other.Licensable = false;
                instances.SaveOracleInstance(other);

                OracleInstanceEditModel loaded = instances.GetOracleInstance(orcl.InstanceID);
                Assert.Equal("Payroll", loaded.BusinessApplication);
                Assert.Equal("Production", loaded.Environment.ValueRange.Single(e => e.Key == loaded.Environment.Key).Value);
                Assert.Equal(2, loaded.Role.Key);
                Assert.False(instances.GetOracleInstance(test.InstanceID).Licensable);
                // One history entry per changed property is expected, and none for the properties
                // left alone. Each entry is named by its stored column rather than by the model
                // property. The names are sorted because the order the service returns is not
                // asserted.
                Assert.Equal(new[] { "BusinessApplicationName", "InstanceEnvironmentID", "InstanceRoleID" },
                    instances.GetOracleInstanceHistory(orcl.InstanceID).Select(h => h.PropertyName).OrderBy(p => p));
                // Each history entry carries the old and new value as text. IsLicensable starts as
                // the true that NewInstance sets, and this instance has only this one entry.
                Assert.Equal(new[] { "IsLicensable:True:False" },
                    instances.GetOracleInstanceHistory(test.InstanceID).Select(h => h.PropertyName + ":" + h.OldValue + ":" + h.NewValue));
            }
        }

        [Fact]
        public void AnOracleInstanceShowsItsAttributesAndItsOptionsWithTheirFeatureUsageThroughBothClients()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                // The feature usage API at the configured endpoint is started before the API-based
                // GetFeatureUsage call at the end of this test.
                OracleOptionFeatureUsageApi.EnsureStarted(WebHost.Resolve<IOracleInstanceApiEndpointConfiguration>().EndpointUri);
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                XpoSession session = Session();
                int partitioning = NewApplication("Usage Partitioning");
                int compression = NewApplication("Usage Advanced Compression");
                // Both option titles become InstanceComponent rows of the instance, and the
                // options list is built from them.
                Instance orcl = NewInstance("USAGEORCL", "ora-usage", NewApplication("Database Usage"), 1, partitioning, compression);
                session.Save(new InstanceAttribute { InstanceID = orcl.InstanceID, AttributeName = "DB_NAME", AttributeValue = "USAGE" });
                session.Save(new InstanceAttribute { InstanceID = orcl.InstanceID, AttributeName = "CPU_COUNT", AttributeValue = "8" });
                // Evidence is stored for partitioning only. On-prem usage therefore finds details
                // for partitioning, and for compression falls back to the UsageDetailsNotFound
                // message key.
                session.Save(new OracleFeatureEvidence
                {
                    InstanceID = orcl.InstanceID, OptionSoftwareTitleID = partitioning, FeatureName = "Partitioning (user)", EvidenceKey = "OT_PARTITIONED_TABLES",
                    MessageKey = "OracleTransparency_PartitionedTables", Value1 = "SALES", Value2 = "3", Used = true, HostName = "ora-usage", IsLocal = true, ScanDate = new DateTime(2026, 11, 2)
                });

                // Attributes are expected sorted by name: CPU_COUNT was saved after DB_NAME but
                // comes first. Each attribute's Id carries its name.
                Assert.Equal(new[] { "CPU_COUNT=8", "DB_NAME=USAGE" }, instances.GetOracleInstanceAttributes(orcl.InstanceID).Select(a => a.Id + "=" + a.AttributeValue));
                OracleInstanceEditModel model = instances.GetOracleInstance(orcl.InstanceID);
                // Saving compression with Usage 1 writes an OptionUsed history entry whose new
                // value is "1", which the history assertion below looks for.
                model.Options.Updated.Add(new OracleInstanceOptionsEditModel { SoftwareTitleId = compression, Usage = 1 });
                instances.SaveOracleInstance(model);
                // These unsaved changes are passed to GetOracleInstanceOptions and overlay the
                // stored state. Partitioning, set to 0 here, shows IsUsed False while
                // UsedInInventory stays True from its evidence. Compression, saved as used, shows
                // IsUsed True while UsedInInventory is False. Names are expected with the "Oracle
                // " publisher prefix and sorted.
                var options = new ListChanges<int, OracleInstanceOptionsEditModel>();
                options.Updated.Add(new OracleInstanceOptionsEditModel { SoftwareTitleId = partitioning, Usage = 0 });
                Assert.Equal(new[] { "Oracle Usage Advanced Compression:False:True", "Oracle Usage Partitioning:True:False" },
                    instances.GetOracleInstanceOptions(orcl.InstanceID, options).Select(o => o.Name + ":" + o.UsedInInventory + ":" + o.IsUsed));
                Assert.Contains(instances.GetOracleInstanceHistory(orcl.InstanceID), h => h.PropertyName == "OptionUsed" && h.NewValue == "1");

                // The on-prem path reads the stored evidence. Value1 and Value2 become the message
                // parameters in that order, and HostInformation is keyed by the evidence's host
                // name and carries its scan date.
                OracleInstanceOptionFeatureUsageModel onPrem = instances.GetFeatureUsageOnPrem(orcl.InstanceID, partitioning, true);
                Assert.Equal("Partitioning (user)", onPrem.FeatureName);
                Assert.Equal(new[] { "SALES", "3" }, onPrem.Evidences.Single().MessageParameters);
                Assert.Equal(new DateTime(2026, 11, 2), onPrem.HostInformation["ora-usage"].ScanDate);
                Assert.Equal("OracleTransparency_UsageDetailsNotFound", instances.GetFeatureUsageOnPrem(orcl.InstanceID, compression, true).Evidences.Single().MessageKey);

                // GetFeatureUsage returns a task, and .Result blocks until the API answers. The
                // test expects the answer to report compression as used, with the option name,
                // instance name and computer name as message parameters.
                OracleInstanceOptionFeatureUsageModel api = instances.GetFeatureUsage(orcl.InstanceID, compression, true).Result;
                Assert.Equal(System.Net.HttpStatusCode.OK, api.ResponseStatusCode);
                Assert.Equal("Oracle Usage Advanced Compression", api.FeatureName);
                Assert.True(api.IsUsed);
                Assert.Equal(new[] { "Oracle Usage Advanced Compression", "USAGEORCL", "ora-usage" }, api.Evidences.Single().MessageParameters);
            }
        }

        [Fact]
        public void OracleUsersAreAddedChangedAndRemovedThroughTheInstanceEdit()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<OracleInstanceEditPersistenceStrategy>();
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                int database = NewApplication("Database Users");
                Instance orcl = NewInstance("USERSORCL", "ora-users1", database, 1);
                Instance test = NewInstance("USERSTEST", "ora-users2", database, 1);

                // Users added by name only, with no UserId, create new user records linked to orcl
                // with their own quantities.
                OracleInstanceEditModel model = strategy.Load(orcl.InstanceID);
                model.OracleUsers.Added.Add(new OracleUsersEditModel { Name = "USERS_SCOTT", Quantity = 2 });
                model.OracleUsers.Added.Add(new OracleUsersEditModel { Name = "USERS_HR", Quantity = 1 });
                strategy.Save(model);
                // The added models carried no IDs, so the new users' IDs are found by name after
                // the save.
                int scott = instances.GetOracleInstanceUsers(orcl.InstanceID, null).Single(u => u.Name == "USERS_SCOTT").UserId;
                int hr = instances.GetOracleInstanceUsers(orcl.InstanceID, null).Single(u => u.Name == "USERS_HR").UserId;
                OracleInstanceEditModel other = strategy.Load(test.InstanceID);
                // Adding by UserId links the existing USERS_SCOTT to the second instance with a
                // quantity of its own. The later change of orcl's quantity to 3 must leave this 5
                // alone.
                other.OracleUsers.Added.Add(new OracleUsersEditModel { UserId = scott, Quantity = 5 });
                strategy.Save(other);
                model = strategy.Load(orcl.InstanceID);
                model.OracleUsers.Updated.Add(new OracleUsersEditModel { UserId = scott, Name = "USERS_SCOTT", Quantity = 3 });
                // A removal needs only the UserId. It unlinks USERS_HR from orcl, yet
                // GetOracleUsers still lists USERS_HR with zero instances, so the user record
                // itself survives.
                model.OracleUsers.Removed.Add(new OracleUsersEditModel { UserId = hr });
                strategy.Save(model);

                Assert.Equal(new[] { "USERS_SCOTT:3" }, instances.GetOracleInstanceUsers(orcl.InstanceID, null).Select(u => u.Name + ":" + u.Quantity));
                Assert.Equal(new[] { "USERS_SCOTT:5" }, instances.GetOracleInstanceUsers(test.InstanceID, null).Select(u => u.Name + ":" + u.Quantity));
                var pending = new ListChanges<int, OracleUsersEditModel>();
                pending.Added.Add(new OracleUsersEditModel { Name = "USERS_NEW", Quantity = 1 });
                // Pending additions are merged with the stored users, and the result is expected
                // sorted by name.
                Assert.Equal(new[] { "USERS_NEW", "USERS_SCOTT" }, instances.GetOracleInstanceUsers(orcl.InstanceID, pending).Select(u => u.Name));
                // The name check ignores case, since the lowercase name finds USERS_SCOTT. It only
                // counts users still linked to the instance, since the removed USERS_HR is not
                // found.
                Assert.True(instances.IsOracleUserExists(orcl.InstanceID, "users_scott"));
                Assert.False(instances.IsOracleUserExists(orcl.InstanceID, "USERS_HR"));
                Assert.Contains(instances.GetOracleUsers(), u => u.Name == "USERS_SCOTT" && u.Instances == 2);
                Assert.Contains(instances.GetOracleUsers(), u => u.Name == "USERS_HR" && u.Instances == 0);
            }
        }

        [Fact]
        public void EbsServerInstancesAndTheirApplicationsAreLoadedListedAndSaved()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                int ebs = NewApplication("E-Business Suite Ebs");
                // The server and its two applications are made with different instance types on
                // the same computer name. The applications are tied to the server only by the
                // ParentInstanceID set and saved below.
                Instance server = NewInstance("EBSPROD", "ebs-host", ebs, 4);
                Instance payables = NewInstance("Payables", "ebs-host", ebs, 5);
                Instance receivables = NewInstance("Receivables", "ebs-host", ebs, 5);
                payables.ParentInstanceID = server.InstanceID;
                receivables.ParentInstanceID = server.InstanceID;
                Session().Save(payables);
                Session().Save(receivables);
                // Role and business application are set through the general instance edit first.
                // The assertions then show which of them the EBS saves keep and which they
                // replace.
                OracleInstanceEditModel edit = instances.GetOracleInstance(server.InstanceID);
                edit.Role.Key = 1;
                instances.SaveOracleInstance(edit);
                edit = instances.GetOracleInstance(payables.InstanceID);
                edit.Role.Key = 2;
                edit.BusinessApplication = "Purchasing";
                instances.SaveOracleInstance(edit);

                // The EBS server model starts licensable because NewInstance makes every instance
                // licensable. Its Application is stored as the server's BusinessApplication, which
                // is expected to read "Finance" afterwards.
                OracleEBSServerInstanceEditModel serverModel = instances.GetOracleEBSServerInstanceEditModelForEdit(server.InstanceID);
                Assert.True(serverModel.IsLicensable);
                serverModel.IsLicensable = false;
                serverModel.Application = "Finance";
                instances.SaveOracleEBSServerInstance(serverModel);
                // The application model names its server by the server's InstanceName.
                OracleEBSApplicationEditModel application = instances.GetOracleEBSApplicationModelForEdit(payables.InstanceID);
                Assert.Equal("EBSPROD", application.EBSServerInstance);
                application.Name = "Accounts Payable";
                application.OracleUsers.Added.Add(new OracleUsersEditModel { Name = "EBS_CLERK", Quantity = 1 });
                instances.SaveOracleEBSApplication(application);

                // Saving the reloaded model without changes keeps both the "Finance" set through
                // the EBS edit and the role key 1 set through the general edit.
                OracleEBSServerInstanceEditModel reloaded = instances.GetOracleEBSServerInstanceEditModelForEdit(server.InstanceID);
                Assert.False(reloaded.IsLicensable);
                instances.SaveOracleEBSServerInstance(reloaded);
                Assert.Equal("Finance", instances.GetOracleInstance(server.InstanceID).BusinessApplication);
                Assert.Equal(1, instances.GetOracleInstance(server.InstanceID).Role.Key);
                Assert.Equal("2:Purchasing", instances.GetOracleInstance(payables.InstanceID).Role.Key + ":" + instances.GetOracleInstance(payables.InstanceID).BusinessApplication);
                // The server's applications are listed by name, sorted, and the renamed "Accounts
                // Payable" now comes before "Receivables". The EBS_CLERK user added through the
                // application edit is linked to the application instance.
                Assert.Equal(new[] { "Accounts Payable", "Receivables" }, instances.GetOracleServerInstanceApplications(server.InstanceID, null).Select(a => a.Name));
                Assert.Equal(new[] { "EBS_CLERK" }, instances.GetOracleInstanceUsers(payables.InstanceID, null).Select(u => u.Name));

                // serverModel still holds its first load. Saving it with a null Application leaves
                // the server's BusinessApplication empty in the joined text while role 1 stays.
                // Renaming the application back is stored as its InstanceName.
                serverModel.Application = null;
                instances.SaveOracleEBSServerInstance(serverModel);
                application = instances.GetOracleEBSApplicationModelForEdit(payables.InstanceID);
                application.Name = "Payables";
                instances.SaveOracleEBSApplication(application);
                Assert.Equal(":1", instances.GetOracleInstance(server.InstanceID).BusinessApplication + ":" + instances.GetOracleInstance(server.InstanceID).Role.Key);
                Assert.Equal("Payables", instances.GetOracleInstance(payables.InstanceID).Name);
            }
        }

        [Fact]
        public void TheOracleDatabaseVersionAndEditionDropDownsListTheVersionsAndEditions()
        {
            // This test only reads, so no rights are passed.
            using (WebHost.BeginRequest("admin"))
            {
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                Assert.Contains(instances.GetOracleDbVersions(), v => v.VersionName == "19c");
                Assert.Contains(instances.GetOracleDBEditions(), e => e.EditionName == "Enterprise");

                // The ID-keyed version lookup lists the five versions with integer keys 1 to 5 in
                // release order. The name-keyed lookups use the names themselves as keys. Editions
                // are expected in alphabetical order.
                IList<KeyValuePair<object, string>> versions = Lookup("OracleDBVersionRangeLookupStrategy").Lookup();
                Assert.Equal(new[] { "10g", "11g", "12c", "18c", "19c" }, versions.Select(v => v.Value));
                Assert.Equal(new object[] { 1, 2, 3, 4, 5 }, versions.Select(v => v.Key));
                Assert.Equal(new object[] { "10g", "11g", "12c", "18c", "19c" }, Lookup("OracleDBVersionNameRangeLookupStrategy").Lookup(null).Select(v => v.Key));
                Assert.Equal(new[] { "Enterprise", "Express", "Personal", "Standard", "Standard One" }, Lookup("OracleDBEditionRangeLookupStrategy").Lookup().Select(e => e.Value));
                Assert.Equal(new object[] { "Enterprise", "Express", "Personal", "Standard", "Standard One" }, Lookup("OracleDBEditionNameRangeLookupStrategy").Lookup(null).Select(e => e.Key));
            }
        }

        [Fact]
        public void AnOptionWithFeatureUsageIsListedAsUsedAndOneWithoutIsNot()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var instances = WebHost.Resolve<ILogic>().OracleInstance;
                int tuning = NewApplication("Rule Tuning Pack");
                int spatial = NewApplication("Rule Spatial");
                Instance orcl = NewInstance("RULEORCL", "ora-rule", NewApplication("Database Rule"), 1, tuning, spatial);
                // Only the tuning pack gets evidence. It is listed as used and spatial as not. The
                // DB client is expected to answer NotFound for spatial, which has no usage data.
                Session().Save(new OracleFeatureEvidence
                {
                    InstanceID = orcl.InstanceID, OptionSoftwareTitleID = tuning, FeatureName = "SQL Tuning Advisor", EvidenceKey = "OT_TUNING", MessageKey = "OracleTransparency_Used",
                    Used = true, HostName = "ora-rule", IsLocal = true, ScanDate = DateTime.Today
                });

                Assert.Equal(new[] { "Oracle Rule Spatial:False", "Oracle Rule Tuning Pack:True" }, instances.GetOracleInstanceOptions(orcl.InstanceID, null).Select(o => o.Name + ":" + o.IsUsed));
                Assert.True(instances.GetFeatureUsageOnPrem(orcl.InstanceID, tuning, true).IsUsed);
                Assert.Equal(System.Net.HttpStatusCode.NotFound, WebHost.Resolve<IOracleInstanceOptionDBClient>().GetFeatureUsage(orcl.InstanceID, spatial).ResponseStatusCode);
            }
        }

        [Fact]
        public void AnUpdateKeepsAnotherOperatorsChangesToThePropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<OracleInstanceEditPersistenceStrategy>();
                Instance orcl = NewInstance("MERGEORCL", "ora-merge", NewApplication("Database Merge"), 1);
                // Both models are loaded before either is saved, standing for two operators
                // editing at once.
                OracleInstanceEditModel mine = strategy.Load(orcl.InstanceID);
                OracleInstanceEditModel theirs = strategy.Load(orcl.InstanceID);
                theirs.BusinessApplication = "Their application";
                theirs.Role.Key = 2;
                theirs.Environment.Key = 4;
                strategy.Save(theirs);

                mine.InstallationPath = "/u01/app/oracle/merge";
                // mine changed only InstallationPath. The assertions expect the save to write just
                // that, keeping the business application, role and environment saved from theirs
                // rather than restoring mine's stale values.
                strategy.Save(mine);

                OracleInstanceEditModel loaded = strategy.Load(orcl.InstanceID);
                Assert.Equal("Their application", loaded.BusinessApplication);
                Assert.Equal("/u01/app/oracle/merge", loaded.InstallationPath);
                Assert.Equal(new[] { 2, 4 }, new[] { loaded.Role.Key, loaded.Environment.Key });
            }
        }

        private static ICustomValueRangeLookupStrategy Lookup(string name)
        {
            // Finds the lookup strategy by its class name in the assembly of
            // IOracleInstanceService. Passing true makes an unknown name throw instead of
            // returning null.
            Type type = typeof(IOracleInstanceService).Assembly.GetType("Welrotec.Web.Logic.Services.OracleInstance." + name, true);
            // The type is resolved through the MVC DependencyResolver and cast to the lookup
            // interface the tests call.
            return (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(type);
        }

        private static XpoSession Session()
        {
            // Every fixture row in this file is saved through the session returned here by the
            // compliance database layer.
            return WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
        }

        /// <summary>
        /// An application made through the application edit, as the operator makes one.
        /// </summary>
        private static int NewApplication(string name)
        {
            var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
            ApplicationEditModel application = strategy.LoadEmpty();
            application.Publisher = "Oracle";
            application.Product = name;
            application.Name = name;
            // SoftwareTitleID is read from the model after Save, so the save must fill it in for
            // the callers that pass it to NewInstance.
            strategy.Save(application);
            return application.SoftwareTitleID;
        }

        /// <summary>
        /// An instance on a computer, with its options, as inventory reports them: no job of the program makes them.
        /// </summary>
        private static Instance NewInstance(string name, string computerName, int softwareTitleID, int instanceTypeID, params int[] options)
        {
            XpoSession session = Session();
            var computer = new ComplianceComputer { ComputerName = computerName };
            // The computer is saved first so that its ComplianceComputerID exists for the
            // instance. Each call makes a new computer row, even when the computer name repeats,
            // as in the EBS test.
            session.Save(computer);
            var instance = new Instance
            {
                InstanceName = name,
                ComplianceComputerID = computer.ComplianceComputerID,
                SoftwareTitleID = softwareTitleID,
                InstanceTypeID = instanceTypeID,
                IsLicensable = true,
                InventoryDate = new DateTime(2026, 11, 1)
            };
            // The instance is saved before its components for the same reason: each
            // InstanceComponent needs the InstanceID. Every instance starts licensable with the
            // same inventory date.
            session.Save(instance);
            foreach (int option in options)
            {
                session.Save(new InstanceComponent { InstanceID = instance.InstanceID, SoftwareTitleID = option });
            }
            return instance;
        }
    }
}
