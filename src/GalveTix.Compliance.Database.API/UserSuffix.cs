using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A name suffix that a user may have (Jr., Sr., ...).
    /// </summary>
    public class UserSuffix : DatabaseObject
    {
        [Key]
        public int UserSuffixID { get; set; }

        public string UserSuffixDefaultValue { get; set; }
    }
}
