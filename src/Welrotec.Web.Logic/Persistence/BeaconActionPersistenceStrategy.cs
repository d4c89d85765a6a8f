/*
 * Converts beacon action entities to and from ActionsEditModel view models, and loads, saves and
 * deletes them through the beacon policy logic held by the base class. Action settings are stored
 * as a list of name/value properties. MapToModel feeds them into a PolicySummary through a
 * dictionary value provider, and MapFromModel rebuilds the list from a summary filled from the
 * view model. The VMware inventory setting is split across two view-model fields, chosen by
 * whether the current license has the VMware blade available.
 */
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Beacon.Data.PolicyModel;
using BeaconActionEntity = Welrotec.Beacon.Data.PolicyModel.BeaconAction;
using System.Collections.Generic;
using Welrotec.Beacon.Data;
using Welrotec.LicenseManagement;
using GalveTix.Implementation.Configuring.ConfApi;

namespace Welrotec.Web.Logic.Persistence
{
    public class BeaconActionPersistenceStrategy :
        BeaconRelatedPersistenceStrategyBase<ActionsEditModel, BeaconActionEntity>
    {
        public BeaconActionPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        { }


        /// <summary>
        /// Get the list of all actions against the policy
        /// </summary>
        /// <returns>returns the list of all the actions.</returns>
        public virtual List<ActionsEditModel> GetAllActions(bool excludeInternal)
        {
            // excludeInternal is passed straight to the policy logic. Each returned entity goes
            // through the same MapToModel used for a single record, so list entries carry the same
            // fields as the edit form.
            List<BeaconActionEntity> _ALLActions = _BeaconPolicyLogic.GetAllActions(excludeInternal);
            List<ActionsEditModel> model = new  List<ActionsEditModel>();
            foreach (BeaconActionEntity action in _ALLActions)
            {
                ActionsEditModel m = new ActionsEditModel();
                MapToModel(action, m);
                model.Add(m);
            }
            return model;
        }

        protected override BeaconActionEntity DoLoad(int key)
        {
            return _BeaconPolicyLogic.GetAction(key);
        }
        protected override void DoSave(ActionsEditModel model, BeaconActionEntity obj)
        {
            _BeaconPolicyLogic.SaveAction(obj);
        }

        protected override void DoDelete(int recordID)
        {
            _BeaconPolicyLogic.DeleteAction(recordID);
        }

        /// <summary>
        /// MapToModel
        /// </summary>
        protected override void MapToModel(BeaconActionEntity action, ActionsEditModel model)
        {
            PolicySummary summary = new PolicySummary();
            IPropertyValueProvider propertyValueProvider = new DictionaryValueProvider();

            // Every stored property is copied into a fresh dictionary provider. OverrideValues
            // then applies that provider to a new PolicySummary, which is the only source
            // MapSummaryToViewModel reads settings from.
            action.Properties.ForEach(x => { propertyValueProvider.SetValue(x.Name, x.Value); });
            summary.OverrideValues(propertyValueProvider);

            model.ActionName = action.Name;
            model.ActionDesc = action.Description;
            model.ActionId = action.ActionID;
            model.IsBuiltin = action.IsBuiltin;
            // Determine if the VMware Inventory section should be enabled
            model.VMwarePurlBlade = Welrotec.LicenseManagement.License.CurrentLicense.PurlBladeVMware.Available;
            // The port lists start empty before the summary is mapped, so they are set even when
            // the mapping adds no ports to them.
            model.PingSweepPorts = new List<Port>();
            model.OraclePorts = new List<Port>();
            model.SQLPorts = new List<Port>();
            model.VMWarePorts = new List<Port>();
            model.OracleVMPorts = new List<Port>();

            BeaconUtils.MapSummaryToViewModel(summary, model);

            // GatherVMwareInventory is copied into only one of the two fields, picked by the
            // license. MapFromModel reads back from the field picked the same way, so the value
            // survives a round trip while the license stays the same.
            if (model.VMwarePurlBlade)
            {
                model.GatherVMwareInventoryWithVMwareBlade = model.GatherVMwareInventory;
            }
            else
            {
                model.GatherVMwareInventoryWithoutVMwareBlade = model.GatherVMwareInventory;
            }
        }

        /// <summary>
        /// MapFromModel
        /// </summary>
        protected override void MapFromModel(ActionsEditModel model, BeaconActionEntity action)
        {
            PolicySummary summary = new PolicySummary();
            // The license flag is read again here, not taken from the posted model, so the field
            // used follows the current license.
            model.VMwarePurlBlade = Welrotec.LicenseManagement.License.CurrentLicense.PurlBladeVMware.Available;
            if (model.VMwarePurlBlade)
            {
                model.GatherVMwareInventory = model.GatherVMwareInventoryWithVMwareBlade;
            }
            else
            {
                model.GatherVMwareInventory = model.GatherVMwareInventoryWithoutVMwareBlade;
            }

            BeaconUtils.MapViewModelToSummary(model, summary);
            IPropertyValueProvider valueProvider = summary.ValueProvider;

            // Clearing first makes the stored properties exactly the summary provider's keys.
            // Names that are absent from the provider are not kept from an earlier save.
            action.Properties.Clear();
            foreach (string key in valueProvider.Keys)
            {
                action.Properties.Add(new PropertyValue() { Name = key, Value = valueProvider.GetValue(key) });
            }
            action.Name = model.ActionName;
            action.Description = model.ActionDesc;
            action.ActionID = model.ActionId;
        }
    }
}
