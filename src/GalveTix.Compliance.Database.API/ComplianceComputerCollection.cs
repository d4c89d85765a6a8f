/*
 * A plain list of computers that the computer table's queries are collected into. The second
 * constructor copies any sequence of computers into it.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of computers.
    /// </summary>
    public class ComplianceComputerCollection : List<ComplianceComputer>
    {
        public ComplianceComputerCollection()
        {
        }

        public ComplianceComputerCollection(IEnumerable<ComplianceComputer> computers)
            : base(computers)
        {
        }
    }
}
