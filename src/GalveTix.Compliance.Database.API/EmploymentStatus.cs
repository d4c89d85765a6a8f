using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An employment status that a user may have.
    /// </summary>
    public class EmploymentStatus : DatabaseObject
    {
        [Key]
        public int EmploymentStatusID { get; set; }

        public string EmploymentStatusDefaultValue { get; set; }
    }
}
