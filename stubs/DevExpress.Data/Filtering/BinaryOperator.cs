// Replacement for DevExpress' BinaryOperator (not served by any registry here): the comparison of a
// property's value with a value.
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Fit evaluates both operands on the object: Equal and NotEqual use object.Equals, and Like
    /// becomes a case-insensitive regular expression, with % for any run of characters and _ for
    /// one. Every other type compares with Comparer.Default and never fits when either side is
    /// null.
    /// </summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
            : this(new OperandProperty(propertyName), value, type)
        {
        }

        public BinaryOperator(CriteriaOperator leftOperand, object rightOperand, BinaryOperatorType type)
        {
            LeftOperand = leftOperand;
            RightOperand = rightOperand as CriteriaOperator ?? new ConstantValue(rightOperand);
            OperatorType = type;
        }

        public CriteriaOperator LeftOperand { get; set; }

        public CriteriaOperator RightOperand { get; set; }

        public BinaryOperatorType OperatorType { get; set; }

        internal override bool Fit(object obj)
        {
            object left = LeftOperand.Evaluate(obj);
            object right = RightOperand.Evaluate(obj);
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal:
                    return Equals(left, right);
                case BinaryOperatorType.NotEqual:
                    return !Equals(left, right);
                case BinaryOperatorType.Like:
                    return left != null && Regex.IsMatch(Convert.ToString(left), "^" + Regex.Escape(Convert.ToString(right)).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            if (left == null || right == null)
            {
                return false;
            }
            int comparison = Comparer.Default.Compare(left, right);
            switch (OperatorType)
            {
                case BinaryOperatorType.Greater:
                    return comparison > 0;
                case BinaryOperatorType.GreaterOrEqual:
                    return comparison >= 0;
                case BinaryOperatorType.Less:
                    return comparison < 0;
                // Any type not matched above is tested as LessOrEqual.
                default:
                    return comparison <= 0;
            }
        }

        public override string ToString()
        {
            string op;
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal: op = "="; break;
                case BinaryOperatorType.NotEqual: op = "<>"; break;
                case BinaryOperatorType.Greater: op = ">"; break;
                case BinaryOperatorType.GreaterOrEqual: op = ">="; break;
                case BinaryOperatorType.Less: op = "<"; break;
                case BinaryOperatorType.LessOrEqual: op = "<="; break;
                default: op = "Like"; break;
            }
            return CriteriaParser.FormatOperand(LeftOperand) + " " + op + " " + CriteriaParser.FormatOperand(RightOperand);
        }

        public override T Accept<T>(ICriteriaVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
