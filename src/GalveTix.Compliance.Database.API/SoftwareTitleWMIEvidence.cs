using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to a WMI evidence by which it is recognised.
    /// </summary>
    public class SoftwareTitleWMIEvidence : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleWMIEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int WMIEvidenceID { get; set; }
    }
}
