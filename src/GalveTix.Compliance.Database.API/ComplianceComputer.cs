using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A computer that inventory reports, with the cloud service provider that hosts it, where one does.
    /// </summary>
    public class ComplianceComputer : DatabaseObject
    {
        [Key(true)]
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public int? CloudServiceProviderIDNullable { get; set; }
    }
}
