/*
 * Tests the computer service's lists, search, status changes, cloud service providers, inventory
 * options and Technopedia lookup in admin requests. Computers are made with NewComputer through
 * the edit strategy, and rows that no job makes are written straight to the XPO session. The store
 * also holds rows from other tests, so Of narrows each list to the IDs the test made and sorts
 * them before the comparison. Settings that a test changes are set back in a finally block.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Technopedia;
using Welrotec.Web.Data.ViewModels.Computers;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Computers;
using Welrotec.Web.Logic.Services.SystemOptions;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ComputerListTests
    {
        [Fact]
        public void ComputersAreListedByStatusAssetAlertsAndKind()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int active = NewComputer("LIST-ACTIVE", 1, (int)ComplianceComputerStatus.Active);
                int ignored = NewComputer("LIST-IGNORED", 1, (int)ComplianceComputerStatus.Ignored);
                int archived = NewComputer("LIST-ARCHIVED", 1, (int)ComplianceComputerStatus.Archived);
                // This computer is saved as active; it counts as discarded only through the asset
                // linked to it below.
                int discarded = NewComputer("LIST-DISCARDED", 1, (int)ComplianceComputerStatus.Active);
                int host = NewComputer("LIST-HOST", 2, (int)ComplianceComputerStatus.Active);
                int vm = NewComputer("LIST-VM", ComplianceComputerType.VirtualMachine, (int)ComplianceComputerStatus.Active, host);
                // Assets, alerts and remote access are not made by any job of this program.
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The asset's discarded status is what marks the computer linked to it as a
                // discarded device.
                var asset = new Asset { ShortDescription = "List discarded asset", AssetStatusID = (int)AssetStatus.DiscardedAsset };
                session.Save(asset);
                // The computer is read by key from the same session, and its AssetID is pointed at
                // the asset just saved.
                session.GetObjectByKey<ComplianceComputer>(discarded).AssetID = asset.AssetID;
                // The alert makes active the only computer with inventory issues, and the VDI
                // catalog makes it the only remote one.
                session.Save(new Alert { AlertTypeID = 1, ComplianceComputerIDNullable = active });
                session.Save(new VDICatalog { ComplianceComputerID = active, TemplateComplianceComputerID = vm, CatalogName = "List catalog" });

                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                int[] all = { active, ignored, archived, discarded, host, vm };
                // The archived computer is left out of the full list; the expected arrays are in
                // ID order because Of sorts.
                Assert.Equal(new[] { active, ignored, discarded, host, vm }, Of(computers.GetAllComputers().Select(c => c.ComplianceComputerID), all));
                // The missing list holds all but the ignored and archived computers.
                Assert.Equal(new[] { active, discarded, host, vm }, Of(computers.GetAllMissingComputers().Select(c => c.ComplianceComputerID), all));
                Assert.Equal(new[] { ignored }, Of(computers.GetAllIgnoredInventory().Select(c => c.ComplianceComputerID), all));
                Assert.Equal(new[] { discarded }, Of(computers.GetAllDiscardedDevices().Select(c => c.ComplianceComputerID), all));
                // The discarded computer, the only one with an asset, and the archived one are
                // left out.
                Assert.Equal(new[] { active, ignored, host, vm }, Of(computers.GetAllWithoutLinkedAsset().Select(c => c.ComplianceComputerID), all));
                Assert.Equal(new[] { active }, Of(computers.GetAllInventoryIssues().Select(c => c.ComplianceComputerID), all));
                Assert.Equal(new[] { active }, Of(computers.GetAllRemoteComputers().Select(c => c.ComplianceComputerID), all));
                // A virtual device carries the name of the host given by the VM's host ID.
                Assert.Equal("LIST-HOST", computers.GetAllVirtualDevices().Single(c => c.ComplianceComputerID == vm).HostName);
                // Active inventory lists the same computers as the missing list, without the
                // ignored and archived ones.
                Assert.Equal(new[] { active, discarded, host, vm }, Of(computers.GetAllActiveInventory().Select(c => c.ComplianceComputerID), all));
                Assert.Equal(new[] { archived }, Of(computers.GetAllArchivedDevices().Select(c => c.ComplianceComputerID), all));
            }
        }

        [Fact]
        public void ComputersAreSearchedWithOrWithoutTheArchivedOnes()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int first = NewComputer("FIND-ME-1", 1, (int)ComplianceComputerStatus.Active);
                int archived = NewComputer("FIND-ME-2", 1, (int)ComplianceComputerStatus.Archived);
                NewComputer("OTHER-PC", 1, (int)ComplianceComputerStatus.Active);

                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                // The search ignores case and by default leaves out archived computers; with the
                // third argument true they are included, sorted here by ID.
                Assert.Equal(new[] { first }, computers.SearchForComputers("find-me", false).Select(c => c.ComplianceComputerID));
                Assert.Equal(new[] { first, archived }, computers.SearchForComputers("FIND-ME", false, true).Select(c => c.ComplianceComputerID).OrderBy(id => id));
            }
        }

        [Fact]
        public void InventoryIsIgnoredAndItsActivationIsRefusedByTheProductsLicence()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int desktop = NewComputer("IGNORE-PC", 1, (int)ComplianceComputerStatus.Active);
                // This computer differs only in its server operating system, so it also counts
                // against the server limit.
                int server = NewComputer("IGNORE-SERVER", 1, (int)ComplianceComputerStatus.Active, null, "Windows Server 2019");

                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                // IgnoreInventory returns the number of computers it changed, here 2.
                Assert.Equal(2, computers.IgnoreInventory(new[] { desktop, server }));
                // No devices or servers may be managed as the product is not activated: the activation is refused.
                Assert.Equal(ChangeToActiveStatusResult.DeviceAndServerLimitExceeded, computers.ActivateInventory(new[] { desktop, server }));
                // With the desktop alone only the device limit is reported.
                Assert.Equal(ChangeToActiveStatusResult.DeviceLimitExceeded, computers.ActivateInventory(new[] { desktop }));
                // A refused activation changes no status, so both computers stay ignored.
                Assert.Equal((int)ComplianceComputerStatus.Ignored, computers.GetComputerForEdit(desktop, null).Status);
                Assert.Equal((int)ComplianceComputerStatus.Ignored, computers.GetComputerForEdit(server, null).Status);
            }
        }

        [Fact]
        public void CloudServiceProvidersAreAddedRenamedListedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                // CloudServiceProviderAdd returns a nullable ID that is null when the name is
                // refused, as the duplicate test shows.
                int first = computers.CloudServiceProviderAdd("Tests Cloud One").Value;
                int second = computers.CloudServiceProviderAdd("Tests Cloud Two").Value;

                Assert.True(computers.CloudServiceProviderRename(first, "Tests Cloud Renamed"));
                // Only names with the test prefix are kept, sorted, because the store can hold
                // other providers.
                Assert.Equal(new[] { "Tests Cloud Renamed", "Tests Cloud Two" },
                    computers.CloudServiceProviderGetAll().Where(p => p.Name.StartsWith("Tests Cloud")).Select(p => p.Name).OrderBy(n => n));
                Assert.Equal("Tests Cloud Two", computers.CloudServiceProviderGetByID(second).Name);

                Assert.True(computers.CloudServiceProviderDelete(first));
                Assert.True(computers.CloudServiceProviderDelete(second));
                // After both deletes no provider with the prefix is left.
                Assert.DoesNotContain(computers.CloudServiceProviderGetAll(), p => p.Name.StartsWith("Tests Cloud"));
            }
        }

        [Fact]
        public void TheInventoryOptionsDecideWhetherVirtualMachinesFollowTheirHosts()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int host = NewComputer("FOLLOW-HOST", 2, (int)ComplianceComputerStatus.Active);
                int vm = NewComputer("FOLLOW-VM", ComplianceComputerType.VirtualMachine, (int)ComplianceComputerStatus.Active, host);
                ISystemOptionsService options = WebHost.Resolve<ISystemOptionsService>();
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                // The inventory options are shared by the whole store, so finally sets both back
                // to false even when an assert fails.
                try
                {
                    options.SaveInventoryOptions(new InventoryOptionsModel { LinkVMAssetsToVMHost = true, UpdateVMLocationToHost = true });
                    Assert.True(computers.ShouldVirtualMachineFollowHost());
                    // With both options on, the VM's edit model reports that its location syncs
                    // with its host.
                    Assert.True(computers.GetComputerForEdit(vm, null).SyncLocationwithVMHost);
                }
                finally
                {
                    options.SaveInventoryOptions(new InventoryOptionsModel { LinkVMAssetsToVMHost = false, UpdateVMLocationToHost = false });
                }
                // Read after the reset, outside the try, to show that the reset reaches both the
                // options and the VM's edit model.
                Assert.False(options.GetInventoryOptions().LinkVMAssetsToVMHost);
                Assert.False(computers.GetComputerForEdit(vm, null).SyncLocationwithVMHost);
            }
        }

        [Fact]
        public void IgnoringMovesAComputerFromTheActiveListToTheIgnoredOneAndARefusedActivationLeavesItThere()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int computer = NewComputer("MOVE-PC", 1, (int)ComplianceComputerStatus.Active);
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                Assert.DoesNotContain(computers.GetAllIgnoredInventory(), c => c.ComplianceComputerID == computer);

                computers.IgnoreInventory(new[] { computer });
                Assert.Contains(computers.GetAllIgnoredInventory(), c => c.ComplianceComputerID == computer);

                // Activating would move it back; the product's licence refuses it, so it stays ignored.
                computers.ActivateInventory(new[] { computer });
                Assert.Contains(computers.GetAllIgnoredInventory(), c => c.ComplianceComputerID == computer);
                Assert.DoesNotContain(computers.GetAllActiveInventory(), c => c.ComplianceComputerID == computer);
            }
        }

        [Fact]
        public void ACloudProvidersNameInUseIsRefusedAndAProviderInUseIsNotDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                int provider = computers.CloudServiceProviderAdd("Tests Cloud Unique").Value;
                int other = computers.CloudServiceProviderAdd("Tests Cloud Other").Value;

                // The name differs only by a doubled inner space and a trailing space, yet Add
                // returns null, so such whitespace does not make it a new name.
                Assert.Null(computers.CloudServiceProviderAdd("Tests  Cloud Unique "));
                // Renaming another provider to a name in use is refused, while renaming a provider
                // to its own name succeeds.
                Assert.False(computers.CloudServiceProviderRename(other, "Tests Cloud Unique"));
                Assert.True(computers.CloudServiceProviderRename(provider, "Tests Cloud Unique"));
                // The refused rename left the other provider's name unchanged.
                Assert.Equal("Tests Cloud Other", computers.CloudServiceProviderGetByID(other).Name);

                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                // A type 4 computer saved with this provider puts the provider in use, so deleting
                // it returns false and it stays readable.
                ComputerPropertiesModel instance = strategy.LoadEmpty(4);
                instance.Name = "CLOUD-INSTANCE";
                instance.CloudServiceProviderID = provider;
                strategy.Save(instance);
                Assert.False(computers.CloudServiceProviderDelete(provider));
                Assert.True(computers.CloudServiceProviderDelete(other));
                Assert.NotNull(computers.CloudServiceProviderGetByID(provider));
            }
        }

        [Fact]
        public void AHardwareModelIsReadFromTheTechnopediaServiceByItsID()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The service URL comes from the external services configuration, and
                // EnsureStarted is called with it before the lookup.
                string serviceUrl = ExternalServicesConfig.LoadConfiguration().Technopedia.ServiceUrl;
                TechnopediaApi.EnsureStarted(serviceUrl);

                // For this ID the model takes the ID as model ID, model and title, the URL is the
                // service URL with the ID appended, and manufacturer and introduction date stay
                // null.
                ComputerModel model = WebHost.Resolve<ILogic>().Computers.GetComputerDataFromTechnopedia("TP-4711");
                Assert.Equal("TP-4711", model.ComputerModelTPID);
                Assert.Equal("TP-4711", model.Model);
                Assert.Equal("TP-4711", model.Title);
                Assert.Equal(serviceUrl + "TP-4711", model.ModelUrl);
                Assert.Null(model.Manufacturer);
                Assert.Null(model.IntroducedAt);
            }
        }

        /// <summary>
        /// A computer made through the computer edit strategy, with the status and, for a virtual machine, the host.
        /// </summary>
        private static int NewComputer(string name, int type, int status, int? host = null, string operatingSystem = "Windows 10")
        {
            var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
            ComputerPropertiesModel computer = strategy.LoadEmpty(type);
            computer.Name = name;
            computer.OperatingSystem = operatingSystem;
            computer.Status = status;
            // Without a host the model keeps the host ID that LoadEmpty gave it.
            if (host.HasValue)
            {
                computer.ComputerOrVmHostId = host.Value;
            }
            strategy.Save(computer);
            // The ID is read from the model after Save has set it.
            return computer.ComplianceComputerID;
        }

        /// <summary>
        /// Keeps only the IDs found in mine and sorts them ascending, so lists that hold other
        /// tests' computers still compare equal; listed {9, 3, 40} with mine {3, 9} gives {3, 9},
        /// and duplicates in listed would be kept.
        /// </summary>
        private static int[] Of(System.Collections.Generic.IEnumerable<int> listed, int[] mine)
        {
            return listed.Where(mine.Contains).OrderBy(id => id).ToArray();
        }
    }
}
