using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A domain that users and computers belong to.
    /// </summary>
    public class ComplianceDomain : DatabaseObject
    {
        [Key(true)]
        public int ComplianceDomainID { get; set; }

        /// <summary>
        /// The NetBIOS name of the domain.
        /// </summary>
        public string FlatName { get; set; }

        /// <summary>
        /// The DNS name of the domain.
        /// </summary>
        public string QualifiedName { get; set; }
    }
}
