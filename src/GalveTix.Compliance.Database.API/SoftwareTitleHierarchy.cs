using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of a suite (the parent) to one of its member applications (the child).
    /// </summary>
    public class SoftwareTitleHierarchy : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleHierarchyID { get; set; }

        public int ParentSoftwareTitleID { get; set; }

        public int ChildSoftwareTitleID { get; set; }

        public bool IsMandatory { get; set; }
    }
}
