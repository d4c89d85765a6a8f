using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A key of a licence, and how many of its entitlements it unlocks.
    /// </summary>
    public class SoftwareLicenseKey : DatabaseObject
    {
        public SoftwareLicenseKey()
        {
        }

        public SoftwareLicenseKey(int softwareLicenseKeyID, string keyValue)
        {
            SoftwareLicenseKeyID = softwareLicenseKeyID;
            KeyValue = keyValue;
        }

                [Key(true)]
        public int SoftwareLicenseKeyID { get; set; }

        public string KeyValue { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
