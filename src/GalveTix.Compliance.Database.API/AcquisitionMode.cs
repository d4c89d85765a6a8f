using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A way an asset is acquired (purchased, leased, ...).
    /// </summary>
    public class AcquisitionMode : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int AcquisitionModeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return AcquisitionModeID; }
        }
    }
}
