using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application: a version and edition of a publisher's product, known to the Application Recognition
    /// Library by its recognition ID.
    /// </summary>
    public class SoftwareTitle : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// The ID that the Application Recognition Library knows the application by.
        /// </summary>
        public string WelrotecID { get; set; }

        public int SoftwareTitleProductID { get; set; }

        public int? SoftwareTitleVersionIDNullable { get; set; }

        public int? SoftwareTitleEditionIDNullable { get; set; }
    }
}
