using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A chassis type of computers, as inventory reports it.
    /// </summary>
    public class ChassisType : DatabaseObject
    {
        [Key]
        public int ChassisTypeID { get; set; }

        public string DisplayName { get; set; }
    }
}
