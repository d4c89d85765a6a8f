using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Whether an operator follows the tasks of one activity type.
    /// </summary>
    public class OperatorTaskTypeSetting : DatabaseObject
    {
        [Key(true)]
        public int OperatorTaskTypeSettingID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public int ActivityTypeID { get; set; }

        public bool Enabled { get; set; }
    }
}
