using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An asset as another object refers to it: its ID and name, with the change made to the link.
    /// </summary>
    public class AssetInfo : DatabaseObject
    {
        [Key()]
        public int AssetID { get; set; }

        public string ShortDescriptionNullable { get; set; }

        public string ShortDescription
        {
            get { return ShortDescriptionNullable ?? string.Empty; }
        }
    }
}
