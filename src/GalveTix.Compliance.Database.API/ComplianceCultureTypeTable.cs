using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The languages of the user interface.
    /// </summary>
    public class ComplianceCultureTypeTable : TableBase<ComplianceCultureType, ComplianceCultureTypeCollection>
    {
        public ComplianceCultureTypeTable(XpoSession session)
            : base(session)
        {
        }
    }
}
