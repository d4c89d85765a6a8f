// Replacement for DevExpress' OperandProperty (not served by any registry here): a property of the
// object that a criteria is evaluated on.
namespace DevExpress.Data.Filtering
{
    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        internal override object Evaluate(object obj)
        {
            var property = obj.GetType().GetProperty(PropertyName);
            if (property == null)
            {
                throw new System.InvalidOperationException(obj.GetType().Name + " has no property " + PropertyName + ".");
            }
            return property.GetValue(obj);
        }

        public override string ToString()
        {
            return "[" + PropertyName + "]";
        }
    }
}
