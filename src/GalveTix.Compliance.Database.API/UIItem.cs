using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A field, section or tab that the tenant added to the edit page of an object type: a custom property's place.
    /// </summary>
    public class UIItem
    {
        [Key(true)]
        public int UIItemID { get; set; }

        public string ItemName { get; set; }

        public string ItemResourceName { get; set; }

        public int UIFieldTypeID { get; set; }

        public string TabName { get; set; }

        public string RelativePositionTo { get; set; }

        public int UIInsertTypeID { get; set; }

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
    }
}
