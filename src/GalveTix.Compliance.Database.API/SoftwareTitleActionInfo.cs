using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A status that operators can give an application, with its display name (the reference rows of the
    /// SoftwareTitleAction table).
    /// </summary>
    public class SoftwareTitleActionInfo : DatabaseObject, INameIDInfoI18N
    {
        [Key]
        public int SoftwareTitleActionID { get; set; }

        public string ResourceName { get; set; }

        public string DefaultValue { get; set; }

        public int ID
        {
            get { return SoftwareTitleActionID; }
        }
    }
}
