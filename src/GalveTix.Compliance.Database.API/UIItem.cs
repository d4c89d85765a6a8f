using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A field, section or tab that the tenant added to the edit page of an object type: a custom property's place.
    /// </summary>
    public class UIItem : DatabaseObject
    {
        [Key(true)]
        public int UIItemID { get; set; }

        /// <summary>
        /// The type of the objects whose edit page shows the item (<see cref="TargetType"/>).
        /// </summary>
        public int TargetTypeID { get; set; }

        public string ItemName { get; set; }

        public string ItemResourceName { get; set; }

        public int UIFieldTypeID { get; set; }

        public string TabName { get; set; }

        public string RelativePositionTo { get; set; }

        public int UIInsertTypeID { get; set; }

        public int UIAlignmentTypeID { get; set; }

        public int SequenceNumber { get; set; }

        public int Width { get; set; }

        public int Position { get; set; }

        public bool ReadOnly { get; set; }

        public bool Required { get; set; }

        public int StringLength { get; set; }

        /// <summary>
        /// The entries of a drop-down field, as the XML of a list of CustomPropertyDropDownItem.
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        /// The T-SQL select-list entry that reads the custom property's value in a list of the objects.
        /// </summary>
        public string SelectName { get; set; }

        /// <summary>
        /// The T-SQL expression that filters a list of the objects by the custom property's value.
        /// </summary>
        public string WhereClause { get; set; }

        /// <summary>
        /// The T-SQL join that brings the custom property's values into a list of the objects.
        /// </summary>
        public string FromTable { get; set; }
    }
}
