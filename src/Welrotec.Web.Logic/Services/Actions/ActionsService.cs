/*
 * Serves the action screens: it builds, loads, saves and deletes action edit models through the
 * injected persistence strategy. It also queries the database session directly to list actions,
 * check whether a rule refers to an action and test action names for clashes. SetupPortsForModel
 * fills in any port lists the model lacks, using comma-separated defaults read from configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using System.Data;
using DevExpress.Xpo;
using System.Linq.Expressions;
using GalveTix.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Implementation.Configuring.ConfApi;

namespace Welrotec.Web.Logic.Services.Actions
{
    public class ActionsService : LogicServiceBase<IActionsService>, IActionsService
    {
        private BeaconActionPersistenceStrategy m_persistence;
        /// <summary>
        /// The persistence strategy is required, and a null one is rejected before it is stored, so
        /// every later call can use it without checking.
        /// </summary>
        public ActionsService(GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer, BeaconActionPersistenceStrategy persistence)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("persistence", persistence);
            m_persistence = persistence;
        }

        public ActionsEditModel GetEmptyActionForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        public IEnumerable<ActionsListModel> GetActionsList()
        {
            // Entries flagged Internal are filtered out, and the query stays deferred until the
            // caller enumerates it.
            return this.DatabaseLayer.Session.Query<ActionsListModel>().Where(alm => !alm.Internal);
        }

        /// <summary>
        /// True if this action is part of a rule and deleting this action would orphan the rule.
        /// </summary>
        public bool IsPartOfARule(int id)
        {
            // Each rule contributes its action id, and Contains tests whether the given id is
            // among them.
            IQueryable<int> actionIdsUsedInRules = Session.Query<BeaconRule>().Select(actionId => actionId.BeaconRuleActionID);
            return actionIdsUsedInRules != null && actionIdsUsedInRules.Contains(id);
        }

        /// <summary>
        /// Saves the action.
        /// </summary>
        public void SaveAction(ActionsEditModel model)
        {
            m_persistence.Save(model);
        }

        /// <summary>
        /// Deletes an action from the database.
        /// </summary>
        public void DeleteAction(int? id)
        {
            m_persistence.DeleteRecord(id);
        }

        public ActionsEditModel GetActionForEdit(int? actionIDKey, bool isCopy)
        {
            // The caller must pass a key, because reading Value on a null int? throws
            // InvalidOperationException.
            ActionsEditModel model = m_persistence.Load(actionIDKey.Value);
            // A copy keeps the source's settings but drops its id, name and description, and its
            // built-in flag is cleared.
            if (isCopy)
            {
                model.ActionId = 0;
                model.ActionName = string.Empty;
                model.ActionDesc = string.Empty;
                model.IsBuiltin = false;
            }
            return model;
        }

        public bool IsActionNameExists(string actionName, int actionID)
        {
            int count;
            // Names are compared in upper case, so "Scan" matches "SCAN". The action's own id is
            // excluded, so saving an action under its current name is not counted as a clash.
            count = Session.Query<BeaconRuleAction>().Where(x => x.Name.ToUpper() == actionName.ToUpper() && x.BeaconRuleActionID != actionID).Count();
            if (count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SetupPortsForModel(ActionsEditModel model)
        {
            // Only lists that are null get defaults, so a list that exists, even an empty one, is
            // kept.
            model.PingSweepPorts = this.SetupPortsForModel(model.PingSweepPorts, Adminconf.ADiscoveryDefaultScanPortsMinimumList.Value);
            model.OraclePorts = this.SetupPortsForModel(model.OraclePorts, Adminconf.ADiscoveryDefaultOraclePortsMinimumList.Value);
            model.SQLPorts = this.SetupPortsForModel(model.SQLPorts, Adminconf.ADiscoveryDefaultSQLPortsMinimumList.Value);
            model.VMWarePorts = this.SetupPortsForModel(model.VMWarePorts, Adminconf.ADiscoveryDefaultVirtualizationPortsMinimumList.Value);
            model.OracleVMPorts = this.SetupPortsForModel(model.OracleVMPorts, Adminconf.ADiscoveryDefaultOracleVMAPIPortsMinimumList.Value);
        }

        private List<Port> SetupPortsForModel(List<Port> portList, string portListString)
        {
            if (portList == null)
            {
                // For example, the default string "22,80" gives two ports numbered "22" and "80".
                var defaultList = portListString.Split(new char[] { ',' });
                portList = new List<Port>();
                portList.AddRange(defaultList.Select(p => new Port() { PortNumber = p }));
            }
            return portList;
        }
    }
}
