/*
 * Reads the computer types through the session. GetByID returns the type with the key, or null
 * where none has it, as FirstOrDefault does.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of computers.
    /// </summary>
    public class ComplianceComputerTypeTable : TableBase<ComplianceComputerType>
    {
        public ComplianceComputerTypeTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceComputerType GetByID(int complianceComputerTypeID)
        {
            return Session.Query<ComplianceComputerType>().FirstOrDefault(t => t.ComplianceComputerTypeID == complianceComputerTypeID);
        }
    }
}
