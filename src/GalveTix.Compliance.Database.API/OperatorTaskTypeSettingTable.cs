using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The task type settings of the operators.
    /// </summary>
    public class OperatorTaskTypeSettingTable : TableBase<OperatorTaskTypeSetting, OperatorTaskTypeSettingCollection>
    {
        public OperatorTaskTypeSettingTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Saves the settings, each in place of the operator's setting for the same activity type.
        /// </summary>
        public new void SaveAll(System.Collections.Generic.IEnumerable<OperatorTaskTypeSetting> settings)
        {
            foreach (OperatorTaskTypeSetting setting in settings)
            {
                OperatorTaskTypeSetting stored = Session.Query<OperatorTaskTypeSetting>()
                    .FirstOrDefault(s => s.ComplianceOperatorID == setting.ComplianceOperatorID && s.ActivityTypeID == setting.ActivityTypeID);
                if (stored != null && stored != setting)
                {
                    Session.Delete(stored);
                }
                Session.Save(setting);
            }
        }
    }
}
