/*
 * Looks up hardware asset rows through the session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The hardware assets.
    /// </summary>
    public class AssetTable : TableBase<Asset, AssetCollection>
    {
        public AssetTable(XpoSession session)
            : base(session)
        {
        }

        public Asset GetByID(int assetID)
        {
            // Returns null when no asset has the ID, because FirstOrDefault yields the default
            // value when no row is found.
            return Session.Query<Asset>().FirstOrDefault(a => a.AssetID == assetID);
        }
    }
}
