using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A predefined search, with the threshold above which its results show amber.
    /// </summary>
    public class CompliancePredefinedSearch : DatabaseObject
    {
        [Key]
        public int CompliancePredefinedSearchID { get; set; }

        public string SearchName { get; set; }

        public int AmberThreshold { get; set; }
    }
}
