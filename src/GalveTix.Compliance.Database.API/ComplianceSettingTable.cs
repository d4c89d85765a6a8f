/*
 * Reads system-wide settings, one row per setting name ID, which is the key that GetByID looks up.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the system-wide settings.
    /// </summary>
    public class ComplianceSettingTable : TableBase<ComplianceSetting, ComplianceSettingCollection>
    {
        public ComplianceSettingTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceSetting GetByID(int id)
        {
            // A key lookup; SettingValue is a string whatever the setting holds.
            return Session.GetObjectByKey<ComplianceSetting>(id);
        }
    }
}
