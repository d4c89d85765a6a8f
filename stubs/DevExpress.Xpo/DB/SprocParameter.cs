// Replacement for DevExpress XPO's SprocParameter (not served by any registry here): a named parameter
// of a stored procedure; an output parameter takes the value that the procedure sets.
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB
{
    public class SprocParameter : OperandValue
    {
        public SprocParameter(string parameterName)
        {
            ParameterName = parameterName;
        }

        public SprocParameter(string parameterName, object value)
            : base(value)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; set; }

        public DBColumnType DbType { get; set; }

        public SprocParameterDirection Direction { get; set; }
    }

    public enum SprocParameterDirection
    {
        Input,
        Output,
        InputOutput
    }

    /// <summary>
    /// Has fewer members than DevExpress' DBColumnType, so the numeric values differ.
    /// </summary>
    public enum DBColumnType
    {
        Unknown,
        Boolean,
        Int32,
        Decimal,
        String,
        DateTime
    }
}
