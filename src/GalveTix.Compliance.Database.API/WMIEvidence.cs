using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A WMI evidence: an entry of a WMI class that inventory reports, by which applications are recognised.
    /// </summary>
    public class WMIEvidence : DatabaseObject
    {
        [Key(true)]
        public int WMIEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }
    }
}
