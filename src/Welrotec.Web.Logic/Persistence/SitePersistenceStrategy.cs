using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Persistence strategy for Site domain objects.
    /// </summary>
    public class SitePersistenceStrategy :
        BeaconRelatedPersistenceStrategyBase<SiteModel, Site>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SitePersistenceStrategy"/> class.
        /// </summary>
        /// <param name="databaseLayer">Database layer to use.</param>
        /// <param name="beaconPolicyLogic">Beacon policy logic to use.</param>
        public SitePersistenceStrategy(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            : base(databaseLayer, beaconPolicyLogic)
        {
        }

        /// <summary>
        /// Maps a Compliance database object to the view-model.
        /// </summary>
        /// <param name="site">Database object to map from.</param>
        /// <param name="model">View-model to map to.</param>
        protected override void MapToModel(Site site, SiteModel model)
        {
            // SiteName maps to Name and IsEnabled to Enabled. MapFromModel must keep the same
            // pairs so that a load followed by a save round-trips unchanged.
            model.SiteID = site.SiteID;
            model.SiteName = site.Name;
            model.IsEnabled = site.Enabled;
            model.AutoPopulated = site.AutoPopulated;
        }

        /// <summary>
        /// Maps a view-model object to the Compliance database.
        /// </summary>
        /// <param name="model">View-model to map from.</param>
        /// <param name="site">Database object to map to.</param>
        protected override void MapFromModel(SiteModel model, Site site)
        {
            site.SiteID = model.SiteID;
            site.Name = model.SiteName;
            site.Enabled = model.IsEnabled;
            site.AutoPopulated = model.AutoPopulated;
        }

        /// <summary>
        /// Tests whether the site name is valid.
        /// </summary>
        /// <param name="p_PrettyName">The site name to test.</param>
        /// <returns>True if the name is valid, false otherwise.</returns>
        private bool ValidSiteName(string p_PrettyName)
        {
            // Null and empty names are rejected. Otherwise the limit is inclusive, so 256
            // characters pass and 257 fail.
            if (string.IsNullOrEmpty(p_PrettyName))
            {
                return false;
            }

            return p_PrettyName.Length <= 256;
        }
    }
}
