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
    }
}
