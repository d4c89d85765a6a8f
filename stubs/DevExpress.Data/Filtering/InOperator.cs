// Replacement for DevExpress' InOperator (not served by any registry here): the condition that a
// property's value is one of a set of values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Data.Filtering
{
    public class InOperator : CriteriaOperator
    {
        private readonly string m_PropertyName;
        private readonly List<object> m_Values;

        public InOperator(string propertyName, IEnumerable values)
        {
            m_PropertyName = propertyName;
            m_Values = values.Cast<object>().ToList();
        }

        internal override bool Fit(object obj)
        {
            object value = obj.GetType().GetProperty(m_PropertyName).GetValue(obj);
            return m_Values.Any(v => Equals(v, value));
        }
    }
}
