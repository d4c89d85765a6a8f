using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A saved search as the signed-in operator sees it (view ComplianceSavedSearchCurrentUser).
    /// </summary>
    public class ComplianceSavedSearchCurrentUser : DatabaseObject
    {
        [Key]
        public int ComplianceSavedSearchID { get; set; }
    }
}
