using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// An operator as edited: its row, and the changes to its roles.
    /// </summary>
    public class OperatorPropertyAdapter
    {
        public OperatorPropertyAdapter(ComplianceOperator complianceOperator, GroupExtendedCollection roles)
        {
            ComplianceOperator = complianceOperator;
            Roles = roles;
        }

        public ComplianceOperator ComplianceOperator { get; private set; }

        /// <summary>
        /// Whether the operator is not stored yet.
        /// </summary>
        public bool IsNew
        {
            get { return ComplianceOperator.ComplianceOperatorID == 0; }
        }

        public int OperatorID
        {
            get { return ComplianceOperator.ComplianceOperatorID; }
        }

        public string OperatorName
        {
            get { return ComplianceOperator.OperatorName; }
            set { ComplianceOperator.OperatorName = value; }
        }

        public string OperatorLogin
        {
            get { return ComplianceOperator.OperatorLogin; }
            set { ComplianceOperator.OperatorLogin = value; }
        }

        /// <summary>
        /// Whether a save refuses a login that another operator has.
        /// </summary>
        public bool EnsureOperatorUniqueness { get; set; } = true;

        /// <summary>
        /// When loaded, the operator's roles; when saved, the roles to add and (with Remove) to remove.
        /// </summary>
        public GroupExtendedCollection Roles { get; set; }
    }
}
