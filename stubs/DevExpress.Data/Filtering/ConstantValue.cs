// Replacement for DevExpress' ConstantValue (not served by any registry here): a value written into a
// criteria.
namespace DevExpress.Data.Filtering
{
    public class ConstantValue : OperandValue
    {
        public ConstantValue(object value)
            : base(value)
        {
        }

        /// <summary>
        /// The value's text form in a condition: 'text', a number, #date#, True/False, or ? for null.
        /// </summary>
        public override string ToString()
        {
            return CriteriaParser.FormatValue(Value);
        }
    }
}
