/*
 * Tests the computer service's related lists: applications, containers and images, evidence,
 * licences, virtual machines, and the lookups behind the edit view's drop-downs. Computers,
 * applications and licences are made through their edit strategies. Rows that only inventory makes
 * are written straight to the XPO session by Store, and each row's ID is read after it is saved,
 * so stored rows must come before the link rows that name them. Several list calls take a
 * ListChanges of unsaved additions and removals, which are merged with what is stored. Lookups are
 * resolved by class name through reflection and the MVC dependency resolver, and MetadataOf and
 * ViewDataOf give them the view data that the edit view would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Computers;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Computers;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ComputerRelationsTests
    {
        /// <summary>
        /// These rights to create and modify applications and licences are passed to BeginRequest
        /// beside the user name.
        /// </summary>
        private static readonly string[] s_Rights = { "CMApplications_create", "CMApplications_modify", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void AComputersApplicationsContainersAndTheirApplicationsAndAnImagesContainersAreListed()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                int host = NewComputer("APPS-HOST", 2);
                // Two containers on the host are saved in reverse name order, so the listing below
                // shows that it sorts by name.
                ComplianceComputer[] containers = { new ComplianceComputer { ComputerName = "apps-box2", HostComplianceComputerIDNullable = host }, new ComplianceComputer { ComputerName = "apps-box1", HostComplianceComputerIDNullable = host } };
                Store(containers);
                // This type 8 computer is the image that both containers are linked to below.
                int image = NewComputer("sha256:0123456789abcdef", 8);
                // The containers got their IDs from the Save in Store, so they had to be stored
                // before these link rows were built.
                Store(containers.Select(c => new ComplianceComputerContainer { ContainerComplianceComputerID = c.ComplianceComputerID, ImageComplianceComputerID = image }).ToArray());
                int writer = NewApplication("Hosted Corp", "Hosted Writer", "1");
                int sheet = NewApplication("Hosted Corp", "Hosted Sheet", "1");
                // The host gets both applications, while the container apps-box1 gets only Sheet.
                Store(new InstalledSoftware { SoftwareTitleID = writer, ComplianceComputerID = host }, new InstalledSoftware { SoftwareTitleID = sheet, ComplianceComputerID = host },
                    new InstalledSoftware { SoftwareTitleID = sheet, ComplianceComputerID = containers[1].ComplianceComputerID });

                // The full name joins publisher, product and version, and the list is sorted by
                // it.
                Assert.Equal(new[] { "Hosted Corp Hosted Sheet 1", "Hosted Corp Hosted Writer 1" }, computers.GetApplications(host).Select(a => a.FullName));
                Assert.Equal(new[] { "apps-box1", "apps-box2" }, computers.GetContainers(host).Select(c => c.ContainerName));
                Assert.Equal(new[] { "apps-box1@APPS-HOST", "apps-box2@APPS-HOST" }, computers.GetImageContainers(image).Select(c => c.ContainerName + "@" + c.HostName));
                // Of the host's containers only apps-box1 has an application, listed with the
                // container's name.
                Assert.Equal(new[] { "apps-box1:Hosted Corp Hosted Sheet 1" }, computers.GetContainerApplications(host).Select(a => a.ContainerName + ":" + a.FullName));
            }
        }

        [Fact]
        public void EachKindOfEvidenceOnAComputerIsListedWithTheUnsavedChanges()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                int id = NewComputer("EVIDENT-PC", 1);
                InstallerEvidence[] installers = { new InstallerEvidence { DisplayName = "Found Setup" }, new InstallerEvidence { DisplayName = "Found Tools" } };
                FileEvidence[] files = { new FileEvidence { FileName = "found.exe" }, new FileEvidence { FileName = "foundsvc.exe" } };
                WMIEvidence[] wmis = { new WMIEvidence { DisplayName = "Found Agent" }, new WMIEvidence { DisplayName = "Found Service" } };
                Store(installers);
                Store(files);
                Store(wmis);
                // These link rows use the evidence IDs that Store filled in, so the evidence rows
                // were stored first.
                Store(installers.Select(e => new InstalledInstallerEvidence { ComplianceComputerID = id, InstallerEvidenceID = e.InstallerEvidenceID }).ToArray());
                // Only the first file is linked to the computer; the second comes in only through
                // the unsaved changes.
                Store(new InstalledFileEvidence { ComplianceComputerID = id, FileEvidenceID = files[0].FileEvidenceID });
                Store(wmis.Select(e => new InstalledWMIEvidence { ComplianceComputerID = id, WMIEvidenceID = e.WMIEvidenceID }).ToArray());

                var installerChanges = new ListChanges<int, ComputerInstallerEvidenceChangesModel>();
                // Removing the first installer evidence without saving leaves only Found Tools in
                // the list.
                installerChanges.Removed.Add(new ComputerInstallerEvidenceChangesModel { InstallerEvidenceID = installers[0].InstallerEvidenceID });
                var fileChanges = new ListChanges<int, ComputerFileEvidenceChangesModel>();
                // Adding files[1], which is not stored on the computer, lists it beside found.exe.
                fileChanges.Added.Add(new ComputerFileEvidenceChangesModel { FileEvidenceID = files[1].FileEvidenceID });

                Assert.Equal(new[] { "Found Tools" }, computers.GetInstallerEvidence(id, installerChanges).Select(e => e.DisplayName));
                Assert.Equal(new[] { "found.exe", "foundsvc.exe" }, computers.GetFileEvidence(id, fileChanges).Select(e => e.FileName));
                // With empty changes the stored WMI rows are listed as they are.
                Assert.Equal(new[] { "Found Agent", "Found Service" }, computers.GetWMIEvidence(id, new ListChanges<int, ComputerWMIEvidenceChangesModel>()).Select(e => e.DisplayName));
            }
        }

        [Fact]
        public void LicencesAllocatedInAComputerEditAreListedWithTheUnsavedChanges()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                int first = NewLicense("Allocated Licence A", 1);
                // Licence types 1 and 4 are listed below as Installation and Named User.
                int second = NewLicense("Allocated Licence B", 4);
                int third = NewLicense("Allocated Licence C", 1);
                ComputerPropertiesModel computer = strategy.Load(NewComputer("ALLOC-PC", 1));
                // The allocations are added as changes to the loaded edit model and written by
                // Save.
                computer.AssociatedLicenses.Added.Add(new ComputerLicensesConsumptionModel { SoftwareLicenseID = first, Allocated = 1 });
                computer.AssociatedLicenses.Added.Add(new ComputerLicensesConsumptionModel { SoftwareLicenseID = second, Allocated = 2 });
                strategy.Save(computer);

                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                // With no changes the stored allocations are listed with their name, type name and
                // allocated count.
                Assert.Equal(new[] { "Allocated Licence A:Installation:1", "Allocated Licence B:Named User:2" },
                    computers.GetLicenses(computer.ComplianceComputerID, new ListChanges<string, ComputerLicensesConsumptionModel>()).Select(l => l.Name + ":" + l.LicenseType + ":" + l.Allocated));
                var changes = new ListChanges<string, ComputerLicensesConsumptionModel>();
                changes.Added.Add(new ComputerLicensesConsumptionModel { SoftwareLicenseID = third, Allocated = 1 });
                // The removal carries Key as the licence ID in text, the string key of these
                // changes; the result drops licence A and adds C.
                changes.Removed.Add(new ComputerLicensesConsumptionModel { Key = first.ToString(), SoftwareLicenseID = first });
                Assert.Equal(new[] { "Allocated Licence B", "Allocated Licence C" }, computers.GetLicenses(computer.ComplianceComputerID, changes).Select(l => l.Name));
            }
        }

        [Fact]
        public void VirtualMachinesAddedToAHostAreLinkedAndListedWithTheUnsavedChanges()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                // These type 3 computers are linked to the host as virtual machines below.
                int[] vms = { NewComputer("LINK-VM1", 3), NewComputer("LINK-VM2", 3), NewComputer("LINK-VM3", 3) };
                ComputerPropertiesModel host = strategy.Load(NewComputer("LINK-HOST", 2));
                // Saving the host with VMs added sets each VM's host ID to the host, as the next
                // assert reads back.
                host.VirtualMachines.Added.AddRange(new[] { vms[0], vms[1] });
                strategy.Save(host);

                Assert.Equal(host.ComplianceComputerID, strategy.Load(vms[0]).ComputerOrVmHostId);
                IComputersService computers = WebHost.Resolve<ILogic>().Computers;
                Assert.Equal(new[] { "LINK-VM1@LINK-HOST", "LINK-VM2@LINK-HOST" }, computers.GetVirtualMachines(host.ComplianceComputerID, new ListChanges<int>()).Select(v => v.ComputerName + "@" + v.HostName));
                // These changes add vms[2] and remove vms[0] for this listing only; nothing is
                // saved.
                var changes = new ListChanges<int> { Added = { vms[2] }, Removed = { vms[0] } };
                Assert.Equal(new[] { "LINK-VM2", "LINK-VM3" }, computers.GetVirtualMachines(host.ComplianceComputerID, changes).Select(v => v.ComputerName));

                // The host is reloaded before the removal is added; saving it sets vms[0]'s host
                // ID back to null.
                host = strategy.Load(host.ComplianceComputerID);
                host.VirtualMachines.Removed.Add(vms[0]);
                strategy.Save(host);
                Assert.Null(strategy.Load(vms[0]).ComputerOrVmHostId);
            }
        }

        [Fact]
        public void TheComputerAndVirtualMachineDropDownsListTheirValues()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
                ComputerPropertiesModel host = strategy.Load(NewComputer("DROP-HOST", 2));
                host.VirtualMachines.Added.Add(NewComputer("DROP-VM", 3));
                strategy.Save(host);
                ComputerPropertiesModel instance = strategy.Load(NewComputer("DROP-INSTANCE", 4));

                // The cluster type keys come in this order.
                Assert.Equal(new object[] { ClusterType.VMwareCluster, ClusterType.HyperVCluster }, Keys(Lookup("Computers.ClusterTypeValueRangeLookupStrategy").Lookup()));
                // The keys are converted to int so the status values 1, 2 and 3 compare whatever
                // their boxed type.
                Assert.Equal(new[] { 1, 2, 3 }, Keys(Lookup("Computers.ComplianceComputerStatusValueRangeLookupStrategy").Lookup()).Select(k => Convert.ToInt32(k)));
                // Once the host's status is OUT_OF_SCOPE, the lookup given its metadata offers
                // only that value.
                host.Status = (int)ComplianceComputerStatus.OUT_OF_SCOPE;
                Assert.Equal(new object[] { ComplianceComputerStatus.OUT_OF_SCOPE }, Keys(Lookup("Computers.ComplianceComputerStatusValueRangeLookupStrategy").Lookup(MetadataOf(host, "Status"))));
                // The product's licence check refuses, so only the types of the full product that its licence does not name are supported.
                Assert.Equal(new object[] { 1, 2, 3, 4 }, Keys(Lookup("Computers.ComplianceComputerTypeValueRangeLookupStrategy").Lookup()));
                // For the host the unsupported types lookup gives types 1 to 4, and for the type 4
                // instance it adds 6, 7 and 8.
                var unsupported = Lookup("Computers.UnsupportedComplianceComputerTypeValueRangeLookupStrategy");
                Assert.Equal(new object[] { 1, 2, 3, 4 }, Keys(unsupported.Lookup(MetadataOf(host, "InventoryDeviceType"))));
                Assert.Equal(new object[] { 1, 2, 3, 4, 6, 7, 8 }, Keys(unsupported.Lookup(MetadataOf(instance, "InventoryDeviceType"))));
                // The name lookup reads the computer ID from the view data and lists the VM before
                // the host.
                Assert.Equal(new[] { "DROP-VM", "DROP-HOST" }, Lookup("Computers.ComplianceComputerNameRangeLookupStrategy").Lookup(ViewDataOf(host)).Select(v => v.Value));
                // The terminated state is left out of this list.
                Assert.Equal(new object[] { VMEnabledState.Unknown, VMEnabledState.Running, VMEnabledState.Stopped, VMEnabledState.Suspended },
                    Keys(Lookup("VirtualMachines.VMEnabledStateWithoutTerminatedLookupStrategy").Lookup()));
            }
        }

        /// <summary>
        /// Creates a computer of the type through the computer edit strategy.
        /// </summary>
        private static int NewComputer(string name, int type)
        {
            var strategy = WebHost.Resolve<ComputerEditPersistenceStrategy>();
            ComputerPropertiesModel computer = strategy.LoadEmpty(type);
            computer.Name = name;
            strategy.Save(computer);
            return computer.ComplianceComputerID;
        }

        /// <summary>
        /// Creates an application through the application edit strategy.
        /// </summary>
        internal static int NewApplication(string publisher, string product, string version)
        {
            var strategy = WebHost.Resolve<ApplicationEditPersistenceStrategy>();
            ApplicationEditModel model = strategy.LoadEmpty();
            model.Publisher = publisher;
            model.Product = product;
            model.Version = version;
            model.Name = product + " " + version;
            // The name is built from product and version, such as "Hosted Writer 1"; the full name
            // listed above also carries the publisher.
            strategy.Save(model);
            return model.SoftwareTitleID;
        }

        /// <summary>
        /// Creates a licence of the type through the licence edit strategy.
        /// </summary>
        internal static int NewLicense(string name, int licenseTypeID)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(licenseTypeID);
            license.Name = name;
            // The type is passed to LoadEmpty and set again on the model before Save.
            license.LicenseTypeID = licenseTypeID;
            strategy.Save(license);
            return license.SoftwareLicenseID;
        }

        /// <summary>
        /// Writes rows that inventory makes (containers, installations, evidence found) to the store.
        /// </summary>
        internal static void Store<T>(params T[] rows)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            foreach (T row in rows)
            {
                // Each row is saved in the request's session, which fills in the generated IDs
                // that the callers read afterwards.
                session.Save(row);
            }
        }

        /// <summary>
        /// A lookup of the computers or virtual machines namespace, resolved from the container by its class name (some are internal).
        /// </summary>
        private static ICustomValueRangeLookupStrategy Lookup(string name)
        {
            // The class is found by its full name in ILogicService's assembly; with true, GetType
            // throws rather than returning null when the name is not found.
            Type type = typeof(ILogicService).Assembly.GetType("Welrotec.Web.Logic.Services." + name, true);
            // The dependency resolver builds the instance, so internal classes need no access from
            // this test code.
            return (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(type);
        }

        /// <summary>
        /// The metadata of a property of the computer edit model, with the model as its parent, as the edit view gives it.
        /// </summary>
        private static ModelMetadata MetadataOf(ComputerPropertiesModel model, string propertyName)
        {
            // The value is read by name from the model when it is asked for; Model_ViewData gives
            // the lookup the whole model, as the edit view would.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForProperty(() => model.GetPropertyValue(propertyName), typeof(ComputerPropertiesModel), propertyName);
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(model);
            return metadata;
        }

        /// <summary>
        /// The metadata of a field of the computer edit view, whose view data hold the computer's ID.
        /// </summary>
        private static ModelMetadata ViewDataOf(ComputerPropertiesModel model)
        {
            // This is the metadata of a plain string with no container, since only the view data
            // matter to the name lookup.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(string));
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary { { "ComplianceComputerID", (int?)model.ComplianceComputerID } };
            return metadata;
        }

        /// <summary>
        /// Only the keys are compared; the labels are dropped.
        /// </summary>
        private static List<object> Keys(IEnumerable<KeyValuePair<object, string>> values)
        {
            return values.Select(v => v.Key).ToList();
        }
    }
}
