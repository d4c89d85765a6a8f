using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for users.
    /// </summary>
    public class ComplianceUserTypeProperty : CustomPropertyWithoutSubtypes
    {
        public ComplianceUserTypeProperty()
            : base("users")
        {
        }

        [Key(true)]
        public int ComplianceUserTypePropertyID { get; set; }

        protected override int PropertyID
        {
            get { return ComplianceUserTypePropertyID; }
        }
    }
}
