using System;

namespace GalveTix.Compliance.Logic.Core.API.CustomView
{
    /// <summary>
    /// How a column of a custom view (report) maps onto the column of its search type: its name, relation path and type.
    /// </summary>
    public class CustomViewColumnMapping
    {
        public string ColumnName { get; set; }

        public string FieldName { get; set; }

        public Type FieldType { get; set; }

        public string ParentName { get; set; }

        public string RelationName { get; set; }

        public string RelationPath { get; set; }

        /// <summary>
        /// How deep in the custom view's objects the column's object stands (0 for the main object).
        /// </summary>
        public int QueryDepth { get; set; }

        /// <summary>
        /// The kind of filter that the column offers by default.
        /// </summary>
        public EFilterType DefaultFilterType { get; set; }
    }
}
