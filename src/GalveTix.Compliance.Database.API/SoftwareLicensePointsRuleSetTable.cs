using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The points rule sets of licences.
    /// </summary>
    public class SoftwareLicensePointsRuleSetTable : TableBase<SoftwareLicensePointsRuleSet, SoftwareLicensePointsRuleSetCollection>
    {
        public SoftwareLicensePointsRuleSetTable(XpoSession session)
            : base(session)
        {
        }
    }
}
