using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A catalog of virtual desktops (VDI) that a computer accessed, with its template computer.
    /// </summary>
    public class VDICatalog : DatabaseObject
    {
        [Key(true)]
        public int VDICatalogID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int TemplateComplianceComputerID { get; set; }

        public string CatalogName { get; set; }

        public string AccessMode { get; set; }
    }
}
