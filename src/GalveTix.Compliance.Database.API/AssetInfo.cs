using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset related to an object, with its change.
    /// </summary>
    public class AssetInfo : DatabaseObject
    {
        [Key()]
        public int AssetID { get; set; }
    }
}
