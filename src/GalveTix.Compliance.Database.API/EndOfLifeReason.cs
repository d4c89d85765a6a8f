using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A reason why an asset reached its end of life.
    /// </summary>
    public class EndOfLifeReason : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int EndOfLifeReasonID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return EndOfLifeReasonID; }
        }
    }
}
