using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A Microsoft Select product pool, with its name in the operator's language.
    /// </summary>
    public class MSSelectPoolI18N : DatabaseObject
    {
        [Key]
        public int MSSelectPoolID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }
    }
}
