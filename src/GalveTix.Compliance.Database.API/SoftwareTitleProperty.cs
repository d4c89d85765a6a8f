using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A custom property that the tenant defined for applications.
    /// </summary>
    public class SoftwareTitleProperty : CustomPropertyWithoutSubtypes
    {
        public SoftwareTitleProperty()
            : base("applications")
        {
        }

        [Key(true)]
        public int SoftwareTitlePropertyID { get; set; }

        protected override int PropertyID
        {
            get { return SoftwareTitlePropertyID; }
        }
    }
}
