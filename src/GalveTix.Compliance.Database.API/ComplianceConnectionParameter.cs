using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A named parameter of an inventory connection.
    /// </summary>
    public class ComplianceConnectionParameter : DatabaseObject
    {
        [Key(true)]
        public int ComplianceConnectionParameterID { get; set; }

        public int ComplianceConnectionID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
