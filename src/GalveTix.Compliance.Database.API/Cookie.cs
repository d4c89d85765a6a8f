using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A cookie that the web application sets.
    /// </summary>
    public class Cookie : DatabaseObject
    {
        [Key]
        public int CookieID { get; set; }

        public string Name { get; set; }

        public int CookieTypeID { get; set; }
    }
}
