// Replacement for DevExpress' OperandValue (not served by any registry here): a value in a criteria
// or a stored procedure call.
namespace DevExpress.Data.Filtering
{
    public class OperandValue : CriteriaOperator
    {
        public OperandValue()
        {
        }

        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        internal override object Evaluate(object obj)
        {
            return Value;
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public static implicit operator OperandValue(int value)
        {
            return new OperandValue(value);
        }

        /// <summary>
        /// The value as criteria text writes it, as DevExpress' OperandValue does (a number as its digits).
        /// </summary>
        public override string ToString()
        {
            // A string comes out unquoted here, whereas DevExpress writes it as 'text'.
            return System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
