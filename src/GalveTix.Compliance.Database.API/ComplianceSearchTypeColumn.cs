using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A column that searches and reports can show, with the statement that lists the values it can take.
    /// </summary>
    public class ComplianceSearchTypeColumn : DatabaseObject
    {
        [Key(true)]
        public int ComplianceSearchTypeColumnID { get; set; }

        public string ColumnName { get; set; }

        /// <summary>
        /// The T-SQL statement whose rows (ID, DefaultName) are the values that the column can take.
        /// </summary>
        public string SelectOptionsSQL { get; set; }

        public string ColumnNameResourceName { get; set; }

        public int ComplianceSearchTypeID { get; set; }

        [NonPersistent]
        public bool IsColumnNameResourceNameNull
        {
            get { return ColumnNameResourceName == null; }
        }

        public int FilterGroupType { get; set; }

        public string LinkAction { get; set; }

        public string LinkController { get; set; }

        public string LinkFragmentField { get; set; }

        public bool LinkIndicateOrigin { get; set; }

        public bool SelectByDefault { get; set; }

        /// <summary>
        /// The column of the object's source that the report column selects, such as "AddressCity".
        /// </summary>
        public string SelectSQL { get; set; }

        /// <summary>
        /// The SQL type of the column's values: "nvarchar", "int", "bit", "datetime" or "decimal".
        /// </summary>
        public string DataType { get; set; }
    }
}
