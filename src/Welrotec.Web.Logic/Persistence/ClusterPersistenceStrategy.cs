/*
 * Maps Cluster database records to and from ClusterEditModel and saves cluster-to-host links next
 * to the cluster itself. MapToModel and MapFromModel copy the same seven fields field by field.
 * DoSave runs the base save and then applies the model's added and removed host ids as link
 * changes. New empty models start as manually entered with no begin date.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Database.API;

using Welrotec.Web.Data.ViewModels.Cluster;
using GalveTix.Database.API;
using model = Welrotec.Web.Data.ViewModels.Cluster.ClusterEditModel;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core;

namespace Welrotec.Web.Logic.Persistence
{
    public class ClusterPersistenceStrategy : SimplePersistenceStrategy<model, Cluster>
    {
        public ClusterPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        protected override void MapToModel(Cluster dbCluster, model model)
        {
            model.Id = dbCluster.ClusterID;
            model.Type = dbCluster.ClusterTypeID;
            model.Name = dbCluster.Name;
            model.Domain = dbCluster.Namespace;
            model.BeginDate = dbCluster.InventoryDateNullable;
            model.Source = dbCluster.InventoryAgent;
            model.InventorySourceTypeID = dbCluster.ComplianceComputerInventorySourceTypeID;
        }

        protected override void MapFromModel(model model, Cluster dbCluster)
        {
            dbCluster.ClusterID = model.Id;
            dbCluster.ClusterTypeID = model.Type;
            dbCluster.Name = model.Name;
            dbCluster.Namespace = model.Domain;
            dbCluster.InventoryDateNullable = model.BeginDate;
            dbCluster.InventoryAgent = model.Source;
            dbCluster.ComplianceComputerInventorySourceTypeID = model.InventorySourceTypeID;
        }

        protected override void DoSave(model model, Cluster obj)
        {
            base.DoSave(model, obj);
            // Host links are written after the cluster row, keyed by model.Id as it stands once
            // base.DoSave has run.
            SaveClusterHostLinks(model.Id, model.Hosts.Added, model.Hosts.Removed);
        }

        protected override model LoadEmptyCore(int? type)
        {
            var result = base.LoadEmptyCore(type);

            result.BeginDate = null;
            // A new cluster defaults to the manual inventory source label and the ManuallyEntered
            // source type.
            result.Source = Welrotec.Web.Logic.Properties.Resources.InventorySource_Manual;
            result.InventorySourceTypeID = (int)SourceType.ManuallyEntered;

            return result;
        }

        /// <summary>
        /// Loads the cluster's current links, marks those whose computer id is in the removed list
        /// as Deleted, and appends new links for the added ids. All of them then go to SaveAll in
        /// one call. For example, with existing hosts {1,2}, removed {2} and added {3}, link 2 is
        /// marked Deleted, a link for host 3 is added, and link 1 is passed through unchanged.
        /// </summary>
        private void SaveClusterHostLinks(int clusterID, List<int> addedHostIDs, List<int> removedHostIDs)
        {
            var existingLinks = DatabaseLayer.ClusterComputer.GetAllByClusterID(clusterID);

            var removedLinks = existingLinks.Where(existingLink => removedHostIDs.Contains(existingLink.ComplianceComputerID));
            foreach (var removedLink in removedLinks)
            {
                removedLink.ModifyState = DatabaseObject.ModifyStates.Deleted;
            }

            foreach (var addedHostID in addedHostIDs)
            {
                // Added links are created with Full port status and the ManuallyEntered source
                // type.
                var link = new ClusterComputer(clusterID, addedHostID, (int) PortStatus.Full, (int) SourceType.ManuallyEntered);
                existingLinks.Add(link);
            }

            DatabaseLayer.ClusterComputer.SaveAll(existingLinks);
        }
    }
}
