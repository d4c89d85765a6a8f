using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A period at which a lease is paid.
    /// </summary>
    public class LeasePeriodType : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int LeasePeriodTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return LeasePeriodTypeID; }
        }
    }
}
