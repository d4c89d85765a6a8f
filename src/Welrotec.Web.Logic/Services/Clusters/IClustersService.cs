using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Cluster;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Clusters
{
    /// <summary>
    /// Service for viewing and editing clusters and the hosts and VMs in them. Methods that take a
    /// ListChanges&lt;int&gt; put the unsaved edits from the edit screen over the stored rows, so
    /// the grids reflect changes before SaveCluster runs. DeleteClusterRelatedRows and
    /// RemoveFromCluster take their ids as strings, unlike the int ids used elsewhere here. Being
    /// IDisposable, the owner must dispose an instance.
    /// </summary>
    public interface IClustersService : ILogicService, IDisposable
    {
        /// <summary>
        /// Returns the VM's pools's, clusters and multi host VM's
        /// </summary>
        /// <returns>IEnumerable of the VM's pools's, clusters and multi host VM's</returns>
        IEnumerable<VirtualComputersTreeModel> GetAllVirtualComputers(bool includeClusters, bool includeVMPools, bool includeVMs);

        /// <summary>
        /// Get a cluster by its id.
        /// </summary>
        /// <param name="id">Cluster id</param>
        /// <returns>cluster</returns>
        ClusterEditModel GetClusterByID(int id);

        /// <summary>
        /// Get all host for a cluster id
        /// </summary>
        /// <param name="clusterId"></param>
        /// <param name="hostChanges"></param>
        /// <returns></returns>
        IEnumerable<HostListModel> GetHostsForCluster(int clusterId, ListChanges<int> hostChanges);

        /// <summary>
        /// Get all VMs for a cluster id
        /// </summary>
        /// <param name="clusterId"></param>
        /// <param name="hostChanges"></param>
        /// <returns></returns>
        IEnumerable<VMsListModel> GetVMsForCluster(int clusterId, ListChanges<int> hostChanges);

        /// <summary>
        /// Search for computers and add the effect of the Changes on top
        /// </summary>
        /// <param name="clusterId">The cluster for which to search the computers</param>
        /// <returns></returns>
        IEnumerable<AffinityRulesModel> SearchForAffinity(int clusterId, ListChanges<int> hostChanges, string searchText);

        /// <summary>
        /// Search for hosts to add to cluster
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        IEnumerable<HostListModel> HostsSearch(string searchText);

        /// <summary>
        /// Save the given cluster
        /// </summary>
        /// <param name="cluster"></param>
        void SaveCluster(ClusterEditModel cluster);

        /// <summary>
        /// Get an empty cluster for edit
        /// </summary>
        /// <returns></returns>
        ClusterEditModel GetEmptyClusterForEdit();

        /// <summary>
        /// Delete computer/VM related rows from DB to delete a cluster
        /// </summary>
        /// <param name="ids"></param>
        void DeleteClusterRelatedRows(string[] ids);
        
        /// <summary>
        /// Remove computer from a cluster
        /// </summary>
        /// <param name="ids"></param>
        void RemoveFromCluster(string[] ids);

        /// <summary>
        /// Returns if the cluster name is already exist 
        /// </summary>
        /// <param name="clusterName">Name of the cluster</param>
        /// <param name="clusterId">Cluster Id</param>
        /// <returns>True if exist otherwise False</returns>
        bool IsClusterNameExist(string clusterName, int clusterId);
    }
}
