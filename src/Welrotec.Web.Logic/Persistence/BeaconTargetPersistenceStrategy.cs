/*
 * Converts beacon Target records to and from the TargetsEditModel view model, and loads, saves and
 * deletes them through the beacon policy logic. When loading, each unlinked simple filter, mapped
 * device, site and subnet becomes one DynamicTargetsSection row, and name/value properties pass
 * through a PolicySummary into the model's policy fields. When saving, every collection on the
 * target is cleared and rebuilt from those rows and the summary, so whatever the model omits is
 * dropped. Sites and subnets share the Group row type; a row counts as a subnet only when its
 * SubnetAddress is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Web;
using GalveTix.Database.API;
using Welrotec.Web.Core.Persistence;
using Welrotec.Beacon.Data.PolicyModel;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Logic.Core.Impl;
using ItemSelection = Welrotec.Web.Data.ViewModels.ItemSelection;
using ItemSelectionType = Welrotec.Web.Data.ViewModels.ItemSelectionType;
using GalveTix.Compliance.Database.API;
using GalveTix.Implementation.Configuring.ConfApi;
using Welrotec.Beacon.Data;

using Welrotec.Web.Core;

namespace Welrotec.Web.Logic.Persistence
{
    public class BeaconTargetPersistenceStrategy : BeaconRelatedPersistenceStrategyBase<TargetsEditModel, Target>
    {
        public BeaconTargetPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        {
        }

        /// <summary>
        /// Builds one fresh model per target returned by the policy logic, filling each through
        /// MapToModel.
        /// </summary>
        public virtual List<TargetsEditModel> GetAllTargets(bool excludeInternal)
        {
            var targetList = _BeaconPolicyLogic.GetAllTargets(excludeInternal);
            var targetModelList = new List<TargetsEditModel>();
            foreach (var target in targetList)
            {
                var targetModel = new TargetsEditModel();
                MapToModel(target, targetModel);
                targetModelList.Add(targetModel);
            }
            return targetModelList;
        }

        protected override Target DoLoad(int key)
        {
            // The stored id returned by SaveTarget comes back through this same key path.
            return _BeaconPolicyLogic.GetTarget(key, true);
        }


        protected override void MapToModel(Target target, TargetsEditModel model)
        {
            model.TargetName = target.Name;
            model.TargetDesc = target.Description;
            model.TargetId = target.TargetID;
            // Filters, devices, sites and subnets are appended to this one list in that order, so
            // rows come out grouped by kind.
            model.DynamicTargetsSectionList = new List<DynamicTargetsSection>();
            target.Filters.ForEach((x) =>
            {
                var filter = x as SimpleFilter;
                // Linked filters and filters that are not SimpleFilter produce no row. A
                // SimpleFilter that is neither a subnet nor a machine-name filter still adds a
                // row, but none of its value or type fields are set.
                if (!x.IsLinked && filter != null)
                {
                    var t = new DynamicTargetsSection();
                    if (filter is SubnetFilter)
                    {
                        t.IPAddress = filter.FilterValue;
                        t.SelectionDefinitionType.Key = (int)ItemSelectionType.IpAddress;
                        // Include is compared with true, so a false value maps to Exclude.
                        t.SelectionType.Key = x.Include == true ? (int)ItemSelection.Include : (int)ItemSelection.Exclude;
                    }
                    else if (filter is MachineNameFilter)
                    {
                        t.Name = filter.FilterValue;
                        t.SelectionDefinitionType.Key = (int)ItemSelectionType.Name;
                        t.SelectionType.Key = x.Include == true ? (int)ItemSelection.Include : (int)ItemSelection.Exclude;
                    }
                    model.DynamicTargetsSectionList.Add(t);
                }
            });

            target.MappedDevices.ForEach((x) =>
            {
                var t = new DynamicTargetsSection();
                t.ID = x.ID.ToString();
                t.Name = GetDeviceDisplayName(x);
                t.SelectionDefinitionType.Key = (int)ItemSelectionType.Device;
                t.SelectionType.Key = x.Include == true ? (int)ItemSelection.Include : (int)ItemSelection.Exclude;
                model.DynamicTargetsSectionList.Add(t);
            });
            target.MappedSites.ForEach((x) =>
            {
                var t = new DynamicTargetsSection();
                t.ID = x.ID.ToString();
                t.Name = x.Name;
                t.SelectionDefinitionType.Key = (int)ItemSelectionType.Group;
                t.SelectionType.Key = x.Include == true ? (int)ItemSelection.Include : (int)ItemSelection.Exclude;
                model.DynamicTargetsSectionList.Add(t);
            });
            // Subnets are tagged Group just like sites; MapFromModel tells them apart only by
            // SubnetAddress being set, so a site row must leave it empty.
            target.MappedSubnets.ForEach((x) =>
            {
                var t = new DynamicTargetsSection();
                t.ID = x.ID.ToString();
                t.SubnetAddress = x.Name;
                t.SelectionDefinitionType.Key = (int)ItemSelectionType.Group;
                t.SelectionType.Key = x.Include == true ? (int)ItemSelection.Include : (int)ItemSelection.Exclude;
                model.DynamicTargetsSectionList.Add(t);
            });

            var policySummary = new PolicySummary();

            // Target properties are copied into a dictionary provider and applied to a new
            // PolicySummary, so BeaconUtils can map them into the model's policy fields.
            IPropertyValueProvider propertyProvider = new DictionaryValueProvider();
            target.Properties.ForEach((x) =>
                {
                    propertyProvider.SetValue(x.Name, x.Value);
                });
            policySummary.OverrideValues(propertyProvider);
            BeaconUtils.MapSummaryToViewModel(policySummary, model);            
        }

        /// <summary>
        /// Picks the first available of Name, the DNS host label or the IP address. For DNSFullName
        /// "host1.corp.local", IndexOf gives 5 and "host1" is returned. A name with no dot (-1) or
        /// one that starts with a dot (0) is returned whole.
        /// </summary>
        private string GetDeviceDisplayName(TargetMap x)
        {
            if (!string.IsNullOrEmpty(x.Name))
                return x.Name;
            if (!string.IsNullOrEmpty(x.DNSFullName))
            {
                var firstNamePart = x.DNSFullName.IndexOf('.');
                if (firstNamePart <= 0)
                    return x.DNSFullName;

                return x.DNSFullName.Substring(0, firstNamePart);
            }
            return x.IPAddress;
        }

        protected override void MapFromModel(TargetsEditModel model, Target target)
        {
            // The model's policy fields go through BeaconUtils into a PolicySummary, and the keys
            // of its value provider become the target's properties.
            var policySummary = new PolicySummary();
            BeaconUtils.MapViewModelToSummary(model, policySummary);
            IPropertyValueProvider propertyProvider = policySummary.ValueProvider;

            //Properties
            target.Properties.Clear();
            //Filters
            target.Filters.Clear();
            //MapDevices
            target.MappedDevices.Clear();
            //MapSites
            target.MappedSites.Clear();
            //MapSubnets
            target.MappedSubnets.Clear();

            foreach (var prop in propertyProvider.Keys)
            {
                target.Properties.Add(
                        new PropertyValue
                        {
                            Name = prop,
                            Value = propertyProvider.GetValue(prop)
                        }
                    );
            }

            if (model.DynamicTargetsSectionList != null)
            {
                model.DynamicTargetsSectionList.ForEach((x) =>
                {
                    // Null rows are skipped. A row whose definition type matches none of the four
                    // branches adds nothing.
                    if (x != null)
                    {
                        SimpleFilter filter = null;
                        if (x.SelectionDefinitionType.Key == (int)ItemSelectionType.IpAddress)
                        {
                            filter = new SubnetFilter();
                            // Only an exact Include key sets Include to true; any other selection
                            // key counts as exclude.
                            filter.Include = x.SelectionType.Key != (int)ItemSelection.Include ? false : true;
                            // Only space characters are trimmed from the ends; other whitespace is
                            // kept.
                            filter.FilterValue = x.IPAddress.TrimStart(' ').TrimEnd(' ');
                        }
                        else if (x.SelectionDefinitionType.Key == (int)ItemSelectionType.Name)
                        {
                            filter = new MachineNameFilter();
                            filter.Include = x.SelectionType.Key != (int)ItemSelection.Include ? false : true;
                            filter.FilterValue = x.Name;
                        }
                        else if (x.SelectionDefinitionType.Key == (int)ItemSelectionType.Device)
                        {
                            var device = new TargetMap
                            {
                                ID = Convert.ToInt32(x.ID),
                                Include = x.SelectionType.Key != ((int)ItemSelection.Include) ? false : true,
                                Name = x.Name
                            };
                            target.MappedDevices.Add(device);
                        }
                        else if (x.SelectionDefinitionType.Key == (int)ItemSelectionType.Group)
                        {
                            // An empty or null SubnetAddress marks a site row. Otherwise the row
                            // becomes a subnet map named after the address, which mirrors how
                            // MapToModel fills subnet rows.
                            if (x.SubnetAddress == String.Empty || x.SubnetAddress == null)
                            {
                                var site = new TargetMap
                                {
                                    ID = Convert.ToInt32(x.ID),
                                    Include = x.SelectionType.Key != ((int)ItemSelection.Include) ? false : true,
                                    Name = x.Name
                                };
                                target.MappedSites.Add(site);
                            }
                            else
                            {
                                var site = new TargetMap
                                {
                                    ID = Convert.ToInt32(x.ID),
                                    Include = x.SelectionType.Key != ((int)ItemSelection.Include) ? false : true,
                                    Name = x.SubnetAddress                           
                                };
                                target.MappedSubnets.Add(site);
                            }    
                        }
                        if (filter != null)
                        {
                            target.Filters.Add(filter);
                        }
                    }
                });
            }
            // Name, description and id are copied last, after the collections are rebuilt.
            target.Name = model.TargetName;
            target.Description = model.TargetDesc;         
            target.TargetID = model.TargetId;
        }

        protected override void DoSave(TargetsEditModel model, Target obj)
        {
            // The id returned by SaveTarget is written back into the model, so a newly created
            // target gets its key.
            model.TargetId = _BeaconPolicyLogic.SaveTarget(obj);
        }

        protected override void DoDelete(int recordID)
        {
            _BeaconPolicyLogic.DeleteTarget(recordID);
        }        
    }
}
