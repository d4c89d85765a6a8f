using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Persistence strategy for Site Subnet domain objects.
    /// </summary>
    public class SubnetPersistenceStrategy :
        BeaconRelatedPersistenceStrategyBase<SubnetModel, SiteSubnet>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubnetPersistenceStrategy"/> class.
        /// </summary>
        /// <param name="databaseLayer">Database layer to use.</param>
        /// <param name="beaconPolicyLogic">Beacon policy logic to use.</param>
        public SubnetPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        {
        }

        /// <summary>
        /// Maps a Compliance database object to the view-model.
        /// </summary>
        /// <param name="subnet">Database object to map from.</param>
        /// <param name="model">View-model to map to.</param>
        protected override void MapToModel(SiteSubnet subnet, SubnetModel model)
        {
            model.SubnetID = subnet.SubnetID;
            model.SubnetIP = subnet.IPSubnet;
            model.SubnetBits = subnet.IPSubnetBits;
            model.SiteID = subnet.SiteID;
            model.IsEnabled = subnet.Enabled;
            model.AutoPopulated = subnet.AutoPopulated;

            // The beacon comes from the separate mapping table, not from SiteSubnet. With no
            // mapping, BeaconID is set to null so a reused model does not keep an old value.
            var beaconMapping = DatabaseLayer.BeaconSiteSubnetMapping.GetBySubnetID(subnet.SubnetID);

            if (beaconMapping != null)
            {
                model.BeaconID = beaconMapping.BeaconID;
            }
            else
            {
                model.BeaconID = null;
            }
        }

        /// <summary>
        /// Maps a view-model object to the Compliance database.
        /// </summary>
        /// <param name="model">View-model to map from.</param>
        /// <param name="subnet">Database object to map to.</param>
        protected override void MapFromModel(SubnetModel model, SiteSubnet subnet)
        {
            // BeaconID is not written here; DoSave syncs it through the mapping table after the
            // base save.
            subnet.SubnetID = model.SubnetID;
            subnet.IPSubnet = model.SubnetIP;
            subnet.IPSubnetBits = model.SubnetBits;
            subnet.SiteID = model.SiteID;
            subnet.Enabled = model.IsEnabled;
            subnet.AutoPopulated = model.AutoPopulated;
        }

        /// <summary>
        /// Performs actual save operation.
        /// </summary>
        /// <param name="subnet">View-model object to perform save.</param>
        /// <param name="siteSubnet">Database object to store.</param>
        protected override void DoSave(SubnetModel subnet, SiteSubnet siteSubnet)
        {
            // Base save.
            base.DoSave(subnet, siteSubnet);

            // We only set if save was manually performed.
            if (!subnet.AutoPopulated)
            {
                // Make the containing site manual too otherwise inconsistent UI state.
                Site site = DatabaseLayer.Site.GetByID(subnet.SiteID);
                site.AutoPopulated = false;
                DatabaseLayer.Site.Save(site);
            }

            // Need to update beacon mappings as well.
            BeaconSiteSubnetMapping existingMapping = DatabaseLayer.BeaconSiteSubnetMapping.GetBySubnetID(siteSubnet.SubnetID);

            if (existingMapping != null)
            {
                // A mapping is replaced when the beacon changed and removed when it was cleared;
                // the same non-null beacon leaves it untouched. Example: stored beacon 3 and model
                // beacon 5 removes (3, subnet) and saves (5, subnet), while model beacon null
                // removes (3, subnet) only.
                if (subnet.BeaconID != existingMapping.BeaconID || subnet.BeaconID == null)
                {
                    // Delete old mapping.
                    DatabaseLayer.BeaconSiteSubnetMapping.RemoveByBeaconIDSubnetID(existingMapping.BeaconID, existingMapping.SubnetID);

                    // Null indicates it has been deassigned.
                    if (subnet.BeaconID != null)
                    {
                        // If BeaconID is not null, it has been swapped with another site, so we need to create a new entry.
                        existingMapping = new BeaconSiteSubnetMapping()
                        {
                            BeaconID = subnet.BeaconID.Value,
                            SubnetID = siteSubnet.SubnetID
                        };

                        // The old row is removed before this one is saved, so this path never
                        // leaves both the old and the new mapping for the subnet.
                        DatabaseLayer.BeaconSiteSubnetMapping.Save(existingMapping);
                    }
                }
            }
            else
            {
                // No stored mapping and no beacon means nothing is written.
                if (subnet.BeaconID != null)
                {
                    // If existing mapping is null but BeaconID is not null, it has been swapped with another site, so we need to create a new entry.
                    existingMapping = new BeaconSiteSubnetMapping()
                    {
                        BeaconID = subnet.BeaconID.Value,
                        SubnetID = siteSubnet.SubnetID
                    };

                    DatabaseLayer.BeaconSiteSubnetMapping.Save(existingMapping);
                }
            }
        }
    }
}
