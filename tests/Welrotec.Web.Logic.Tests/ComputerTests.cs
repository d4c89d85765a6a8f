/*
 * Exercises the computer edit persistence strategy and the computer, virtual-machine and VM-host
 * logic services against the database. Each test runs inside a request scope opened by
 * WebHost.BeginRequest as "admin". Models come from the strategy's LoadEmpty, Load or
 * LoadMultiple, are changed, and go back through Save; later reads check what was stored. The
 * tests cover the path from creation to deletion with the computer's installation and licence
 * history, searching virtual machines and their hosts, and how a save merges with changes made
 * after its model was loaded, for one computer and for several edited together.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ComputerTests
    {
        [Fact]
        public void ComputersAreCreatedLoadedUpdatedAndDeletedWithTheirHistory()
        {
            // Besides the user, the request names application and licence rights, as this test
            // also creates applications and licences and saves a licence edit.
            using (WebHost.BeginRequest("admin", "CMApplications_create", "CMApplications_modify", "CMLicenses_create", "CMLicenses_modify"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                // Save fills ComplianceComputerID on the model it is given, and every later Load,
                // history query and delete here reads that ID.
                ComputerPropertiesModel first = strategy.LoadEmpty(1);
                first.Name = "EDIT-PC1";
                first.OperatingSystem = "Windows 10";
                strategy.Save(first);
                ComputerPropertiesModel second = strategy.LoadEmpty(1);
                second.Name = "EDIT-PC2";
                strategy.Save(second);

                ComputerPropertiesModel loaded = strategy.Load(first.ComplianceComputerID);
                Assert.Equal("EDIT-PC1", loaded.Name);
                loaded.OperatingSystem = "Windows Server 2019";
                strategy.Save(loaded);

                // The raw session lets the test delete an installation row directly and later
                // check that computer rows are gone.
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                Assert.Equal("Windows Server 2019", strategy.Load(first.ComplianceComputerID).OperatingSystem);
                // Its installations, as inventory finds and removes them, and its licences, allocated in its edit and changed there and in a licence's edit.
                int id = first.ComplianceComputerID;
                int[] titles = { ComputerRelationsTests.NewApplication("History Corp", "History Writer", "1"), ComputerRelationsTests.NewApplication("History Corp", "History Sheet", "1") };
                // The second installation is kept in its own variable so the session can later
                // delete that same object.
                var sheet = new InstalledSoftware { SoftwareTitleID = titles[1], ComplianceComputerID = id };
                ComputerRelationsTests.Store(new InstalledSoftware { SoftwareTitleID = titles[0], ComplianceComputerID = id }, sheet);
                int[] licences = { ComputerRelationsTests.NewLicense("History Licence A", 1), ComputerRelationsTests.NewLicense("History Licence B", 1) };
                loaded = strategy.Load(id);
                loaded.AssociatedLicenses.Added.AddRange(licences.Select(l => new ComputerLicensesConsumptionModel { SoftwareLicenseID = l, Allocated = 1 }));
                strategy.Save(loaded);
                loaded = strategy.Load(id);
                // The first licence's allocation goes from 1 to 2 through the Updated list; the
                // expected history below holds no row for this change.
                loaded.AssociatedLicenses.Updated.Add(new ComputerLicensesConsumptionModel { SoftwareLicenseID = licences[0], ComplianceComputerID = id, Allocated = 2 });
                strategy.Save(loaded);
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                LicenseEditModel licence = licenses.GetLicenseForEdit(licences[1]);
                // The licence edit unlinks the computer from the licence's side, naming it by its
                // ID as a string TreeKey.
                licence.ComputerConsumption.Consumption_Computers.Removed.Add(new LicenseComputerConsumptionEditModel { TreeKey = id.ToString(), Assigned = false });
                licenses.SaveLicense(licence);
                session.Delete(sheet);
                // Each history row is rendered as action, history type name and title ID, or
                // licence ID when no title is set, so installation rows show titles and link rows
                // show licences. The rows are expected in the order the changes were made.
                Assert.Equal(new[]
                    {
                        "Created CompInstallationHistoryTypeInstall " + titles[0], "Created CompInstallationHistoryTypeInstall " + titles[1],
                        "Created CompLinkHistoryFlagLink " + licences[0], "Created CompLinkHistoryFlagLink " + licences[1],
                        "Deleted CompLinkHistoryFlagUnlink " + licences[1], "Deleted CompInstallationHistoryTypeUninstall " + titles[1]
                    },
                    WebHost.Resolve<ILogic>().Computers.GetComputerHistory(id).Select(h => h.Action + " " + (ComplianceHistoryType)h.ComplianceHistoryTypeID + " " + (h.SoftwareTitleID ?? h.SoftwareLicenseID)));

                // Both delete paths are checked: the strategy's Delete for one computer and the
                // logic's DeleteComputers for the other, each by the session finding no row for
                // the key.
                strategy.Delete(second.ComplianceComputerID);
                Assert.Null(session.GetObjectByKey<ComplianceComputer>(second.ComplianceComputerID));
                WebHost.Resolve<ILogic>().Computers.DeleteComputers(new[] { first.ComplianceComputerID });
                Assert.Null(session.GetObjectByKey<ComplianceComputer>(first.ComplianceComputerID));
            }
        }

        [Fact]
        public void VirtualMachinesAndTheirHostsAreSearched()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                ComputerPropertiesModel host = strategy.LoadEmpty(2);
                host.Name = "SEARCH-HOST1";
                strategy.Save(host);
                foreach (string name in new[] { "SEARCH-VM1", "SEARCH-VM2" })
                {
                    ComputerPropertiesModel vm = strategy.LoadEmpty(ComplianceComputerType.VirtualMachine);
                    vm.Name = name;
                    // Each VM points at the saved host through ComputerOrVmHostId.
                    vm.ComputerOrVmHostId = host.ComplianceComputerID;
                    strategy.Save(vm);
                }

                var logic = WebHost.Resolve<ILogic>();
                // The results are sorted first, since the search's own order is not asserted.
                Assert.Equal(new[] { "SEARCH-VM1", "SEARCH-VM2" }, logic.VirtualMachines.SearchForVirtualMachines("SEARCH-VM").Select(v => v.Name).OrderBy(n => n));
                // The lowercase term finds the uppercase host name, so the host search ignores
                // case.
                Assert.Equal(new[] { "SEARCH-HOST1" }, logic.VmProperties.SearchForVmHosts("search-host").Select(h => h.Name));
            }
        }

        [Fact]
        public void AnUpdateKeepsAnotherOperatorsChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                ComputerPropertiesModel computer = strategy.LoadEmpty(1);
                computer.Name = "MERGE-PC";
                strategy.Save(computer);

                ComputerPropertiesModel mine = strategy.Load(computer.ComplianceComputerID);
                ComputerPropertiesModel theirs = strategy.Load(computer.ComplianceComputerID);
                theirs.OperatingSystem = "Linux";
                strategy.Save(theirs);
                mine.Domain = "CORP";
                // Saving mine is expected to write only the Domain it changed, so the Linux value
                // saved from theirs stays.
                strategy.Save(mine);

                ComputerPropertiesModel saved = strategy.Load(computer.ComplianceComputerID);
                Assert.Equal("Linux", saved.OperatingSystem);
                Assert.Equal("CORP", saved.Domain);
            }
        }

        [Fact]
        public void SeveralComputersAreUpdatedTogetherEachKeepingWhatTheEditLeftAlone()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                // The index i yields the names MULTI-PC0 and MULTI-PC1. ToArray runs the saves
                // once, where a lazy sequence would create new computers each time ids is
                // enumerated.
                var ids = new[] { "Windows 10", "Linux" }.Select((os, i) =>
                {
                    ComputerPropertiesModel computer = strategy.LoadEmpty(1);
                    computer.Name = "MULTI-PC" + i;
                    computer.OperatingSystem = os;
                    strategy.Save(computer);
                    return computer.ComplianceComputerID;
                }).ToArray();

                ComputerPropertiesModel both = strategy.LoadMultiple(ids);
                Assert.True(both.IsMultiEdit);
                // The two computers differ in operating system, so the combined model is expected
                // to leave that property null.
                Assert.Null(both.OperatingSystem);
                both.Domain = "BRANCH";
                both.InventoryDeviceType = 7;
                strategy.Save(both);

                // Each computer keeps its own name and operating system and takes both values set
                // in the multi-edit, for example MULTI-PC0:Windows 10:BRANCH:7.
                Assert.Equal(new[] { "MULTI-PC0:Windows 10:BRANCH:7", "MULTI-PC1:Linux:BRANCH:7" }, ids.Select(strategy.Load).Select(c => c.Name + ":" + c.OperatingSystem + ":" + c.Domain + ":" + c.InventoryDeviceType));
            }
        }
    }
}
