/*
 * Reads computers through the session: one by its key, or all those linked to an asset, collected
 * into a ComplianceComputerCollection.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The computers.
    /// </summary>
    public class ComplianceComputerTable : TableBase<ComplianceComputer, ComplianceComputerCollection>
    {
        public ComplianceComputerTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns null where no computer has the ID, as FirstOrDefault does.
        /// </summary>
        public ComplianceComputer GetByID(int complianceComputerID)
        {
            return Session.Query<ComplianceComputer>().FirstOrDefault(c => c.ComplianceComputerID == complianceComputerID);
        }

        /// <summary>
        /// The computers that are the inventory of the asset.
        /// </summary>
        public ComplianceComputerCollection GetAllByAssetID(int assetID)
        {
            // Since AssetID is 0 where a computer has no asset, passing 0 collects every computer
            // without one.
            return Collect(Session.Query<ComplianceComputer>().Where(c => c.AssetID == assetID));
        }
    }
}
