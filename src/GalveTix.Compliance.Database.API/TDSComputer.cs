using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The hardware model that the Technopedia catalog gives a computer.
    /// </summary>
    public class TDSComputer : DatabaseObject
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public string ModelTechnopediaID { get; set; }
    }
}
