namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A link that a report object offers to another object.
    /// </summary>
    public class ReportBuilderSystemLinkModel
    {
        public ReportBuilderSystemLinkModel(int id, string name, string displayName, string parentObjectName, bool allowMultiple)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            ParentObjectName = parentObjectName;
            AllowMultiple = allowMultiple;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// The name of the object that the link leads to.
        /// </summary>
        public string ParentObjectName { get; set; }

        /// <summary>
        /// Whether the link leads to many rows of that object.
        /// </summary>
        public bool AllowMultiple { get; set; }
    }
}
