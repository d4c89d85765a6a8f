using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A period at which an asset is charged back.
    /// </summary>
    public class ChargeBackPeriod : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int ChargeBackPeriodID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return ChargeBackPeriodID; }
        }
    }
}
