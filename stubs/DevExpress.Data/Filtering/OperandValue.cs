// Replacement for DevExpress' OperandValue (not served by any registry here): a value in a criteria
// or a stored procedure call.
namespace DevExpress.Data.Filtering
{
    public class OperandValue
    {
        public OperandValue()
        {
        }

        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public static implicit operator OperandValue(int value)
        {
            return new OperandValue(value);
        }

        /// <summary>
        /// The value as criteria text writes it, as DevExpress' OperandValue does (a number as its digits).
        /// </summary>
        public override string ToString()
        {
            return System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
