using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The paths of an enterprise group in one language, made of the translated names of its groups.
    /// </summary>
    public class GroupExPathCultureType : DatabaseObject
    {
        [Key(true)]
        public int GroupExPathCultureTypeID { get; set; }

        public int GroupID { get; set; }

        public string CultureType { get; set; }

        /// <summary>
        /// The translated names from the root down to the group, joined by ":".
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The translated names from the root down to the group, joined by "/".
        /// </summary>
        public string TreePath { get; set; }
    }
}
