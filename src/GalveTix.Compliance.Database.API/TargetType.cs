using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of objects that custom properties and UI items can be added to (licences, assets, vendors, ...).
    /// </summary>
    public class TargetType : DatabaseObject
    {
        [Key]
        public int TargetTypeID { get; set; }

        public string TargetTypeName { get; set; }
    }
}
