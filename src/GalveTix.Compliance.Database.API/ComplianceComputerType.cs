using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of computers: a subtype of the computers' custom properties.
    /// </summary>
    public class ComplianceComputerType : DatabaseObject, INameIDInfoI18N
    {
        /// <summary>
        /// The type of computers that are virtual machines.
        /// </summary>
        public const int VirtualMachine = 3;

        [Key(true)]
        public int ComplianceComputerTypeID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        int INameIDInfoI18N.ID
        {
            get { return ComplianceComputerTypeID; }
        }
    }
}
