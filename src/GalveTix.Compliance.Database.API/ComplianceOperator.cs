using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An operator: a user who signs in to the web application.
    /// </summary>
    public class ComplianceOperator
    {
        [Key(true)]
        public int ComplianceOperatorID { get; set; }

        public string OperatorLogin { get; set; }
    }
}
