using System.Linq;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rules of the points rule sets.
    /// </summary>
    public class SoftwareLicensePointsRuleTable : TableBase<SoftwareLicensePointsRule, SoftwareLicensePointsRuleCollection>
    {
        public SoftwareLicensePointsRuleTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Stores the rule and returns its key; a rule marked as inserted takes the key that the table gives it.
        /// </summary>
        public new int Save(SoftwareLicensePointsRule entity)
        {
            if (entity.ModifyState == DatabaseObject.ModifyStates.Inserted)
            {
                entity.SoftwareLicensePointsRuleID = 0;
            }
            base.Save(entity);
            return entity.SoftwareLicensePointsRuleID;
        }

        public SoftwareLicensePointsRuleCollection GetAllBySetID(int setID)
        {
            return Collect(Session.Query<SoftwareLicensePointsRule>().Where(r => r.SoftwareLicensePointsRuleSetID == setID));
        }

        public void RemoveAllBySetID(int setID)
        {
            Remove(Session.Query<SoftwareLicensePointsRule>().Where(r => r.SoftwareLicensePointsRuleSetID == setID));
        }

        public void RemoveByID(int id)
        {
            Remove(Session.Query<SoftwareLicensePointsRule>().Where(r => r.SoftwareLicensePointsRuleID == id));
        }
    }
}
