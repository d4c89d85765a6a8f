using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application product of a publisher, whose versions and editions make the applications.
    /// </summary>
    public class SoftwareTitleProduct : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleProductID { get; set; }

        public string ProductName { get; set; }

        public int? SoftwareTitlePublisherIDNullable { get; set; }

        public int SoftwareTitlePublisherID
        {
            get { return SoftwareTitlePublisherIDNullable.GetValueOrDefault(); }
            set { SoftwareTitlePublisherIDNullable = value; }
        }

        public bool IsLocal { get; set; }
    }
}
