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
    }
}
