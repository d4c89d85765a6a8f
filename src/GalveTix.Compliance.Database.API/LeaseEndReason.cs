using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A reason why the lease of an asset ended.
    /// </summary>
    public class LeaseEndReason : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int LeaseEndReasonID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return LeaseEndReasonID; }
        }
    }
}
