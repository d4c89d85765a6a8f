using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A title that a user may have (Mr., Ms., Dr., ...).
    /// </summary>
    public class UserTitle : DatabaseObject
    {
        [Key]
        public int UserTitleID { get; set; }

        public string UserTitleDefaultValue { get; set; }
    }
}
