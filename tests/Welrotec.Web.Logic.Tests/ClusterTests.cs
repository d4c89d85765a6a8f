/*
 * Tests the cluster service against computers and clusters saved through the edit strategies
 * inside an admin request. Two helpers save a computer or a cluster and return the ID the save set
 * on the model. Each test then reads through ILogic.Cluster. The tests cover a cluster's virtual
 * machines and affinity rows with unsaved host changes, the removal of a host by its row ID, and
 * the check of a cluster name against the other clusters.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Cluster;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ClusterTests
    {
        [Fact]
        public void AClustersVirtualMachinesAndAffinityAreListedWithItsUnsavedHosts()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // These type 2 computers serve as hosts for the virtual machines saved below,
                // which name them by ID.
                int hostA = SaveComputer("AFF-HOST-A", 2, null);
                int hostB = SaveComputer("AFF-HOST-B", 2, null);
                int vmA = SaveComputer("AFF-VM-A", ComplianceComputerType.VirtualMachine, hostA);
                int vmB = SaveComputer("AFF-VM-B", ComplianceComputerType.VirtualMachine, hostB);
                // Only hostA is saved into the cluster; hostB comes in only through the unsaved
                // changes in withHostB.
                int clusterID = SaveCluster("Affinity Tests Cluster", hostA);
                var clusters = WebHost.Resolve<ILogic>().Cluster;
                var withHostB = new ListChanges<int>();
                withHostB.Added.Add(hostB);

                // Without changes only the VM of the saved host is listed; with hostB added, vmB
                // follows vmA.
                Assert.Equal(new[] { "AFF-VM-A" }, clusters.GetVMsForCluster(clusterID, null).Select(v => v.Name));
                Assert.Equal(new[] { vmA, vmB }, clusters.GetVMsForCluster(clusterID, withHostB).Select(v => v.Id));
                // The search matches "aff-host" against upper-case names, so case is ignored, yet
                // hostA, already in the cluster, is not offered.
                Assert.Contains(clusters.HostsSearch("aff-host"), h => h.Id == hostB);
                Assert.DoesNotContain(clusters.HostsSearch("aff-host"), h => h.Id == hostA);
                // Affinity row IDs are "HO" plus the host ID, then "_VM" plus the VM ID, each host
                // before its VMs; host 5 with VM 7 would give HO5 and HO5_VM7.
                Assert.Equal(new[] { "HO" + hostA, "HO" + hostA + "_VM" + vmA, "HO" + hostB, "HO" + hostB + "_VM" + vmB },
                    clusters.SearchForAffinity(clusterID, withHostB, null).Select(r => r.ID));
                // The text filter keeps only vmB's row, again matched without regard to case.
                Assert.Equal(new[] { "HO" + hostB + "_VM" + vmB }, clusters.SearchForAffinity(clusterID, withHostB, "aff-vm-b").Select(r => r.ID));
                // The full virtual computer list puts the cluster in front: CL, the cluster ID,
                // _HO and the host ID, _VM and the VM ID.
                Assert.Contains(clusters.GetAllVirtualComputers(true, false, true), r => r.ID == "CL" + clusterID + "_HO" + hostA + "_VM" + vmA);
            }
        }

        [Fact]
        public void RemovingAHostFromAClusterTakesItOutOfTheClustersHosts()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int hostA = SaveComputer("REMOVE-HOST-A", 2, null);
                int hostB = SaveComputer("REMOVE-HOST-B", 2, null);
                int clusterID = SaveCluster("Remove Tests Cluster", hostA, hostB);
                var clusters = WebHost.Resolve<ILogic>().Cluster;

                // The row ID names both the cluster and the host to take out, in the same CL…_HO…
                // form.
                clusters.RemoveFromCluster(new[] { "CL" + clusterID + "_HO" + hostA });

                Assert.Equal(new[] { hostB }, clusters.GetHostsForCluster(clusterID, null).Select(h => h.Id));
            }
        }

        [Fact]
        public void AClusterNameHeldByAnotherClusterIsReportedAndItsOwnIsNot()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int clusterID = SaveCluster("Name Tests Cluster");
                int otherID = SaveCluster("Name Tests Other");
                var clusters = WebHost.Resolve<ILogic>().Cluster;

                // The check ignores case and skips the given ID: the upper-case name clashes when
                // otherID is skipped, but not when the cluster's own ID is.
                Assert.True(clusters.IsClusterNameExist("NAME TESTS CLUSTER", otherID));
                Assert.False(clusters.IsClusterNameExist("Name Tests Cluster", clusterID));
            }
        }

        /// <summary>
        /// Saves a computer of the given type, with a host ID or null, and returns the ID that Save
        /// set on the model.
        /// </summary>
        private static int SaveComputer(string name, int type, int? hostID)
        {
            var computers = WebHost.Resolve<ComputerEditPersistenceStrategy>();
            ComputerPropertiesModel computer = computers.LoadEmpty(type);
            computer.Name = name;
            computer.ComputerOrVmHostId = hostID;
            computers.Save(computer);
            return computer.ComplianceComputerID;
        }

        /// <summary>
        /// Adds the host IDs as changes to an empty edit model, saves it and reads the Id that
        /// SaveCluster set.
        /// </summary>
        private static int SaveCluster(string name, params int[] hostIDs)
        {
            var clusters = WebHost.Resolve<ILogic>().Cluster;
            ClusterEditModel cluster = clusters.GetEmptyClusterForEdit();
            cluster.Name = name;
            cluster.Hosts.Added.AddRange(hostIDs);
            clusters.SaveCluster(cluster);
            return cluster.Id;
        }
    }
}
