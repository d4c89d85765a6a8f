using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A role, with its name and description in the current culture.
    /// </summary>
    public class RoleI18N : DatabaseObject
    {
        [Key]
        public int GroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltIn { get; set; }
    }
}
