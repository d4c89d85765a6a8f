// Replacement for DevExpress' BinaryOperator (not served by any registry here): the comparison of a
// property's value with a value.
using System;

namespace DevExpress.Data.Filtering
{
    public class BinaryOperator : CriteriaOperator
    {
        private readonly string m_PropertyName;
        private readonly object m_Value;
        private readonly BinaryOperatorType m_Type;

        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
        {
            m_PropertyName = propertyName;
            m_Value = value;
            m_Type = type;
        }

        internal override bool Fit(object obj)
        {
            var property = obj.GetType().GetProperty(m_PropertyName);
            if (property == null)
            {
                throw new InvalidOperationException(obj.GetType().Name + " has no property " + m_PropertyName + ".");
            }
            bool equal = Equals(property.GetValue(obj), m_Value);
            return m_Type == BinaryOperatorType.Equal ? equal : !equal;
        }
    }
}
