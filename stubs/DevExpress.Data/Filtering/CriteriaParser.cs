// Replacement for DevExpress' criteria language (not served by any registry here): reads the text form of a
// condition, as CriteriaOperator.ToString writes it, into criteria operators. It reads [Property] and bare
// property names, 'text', numbers, #date#, True/False, ? (the parameters in order), the comparisons
// = <> != < <= > >= and Like, In (...), Between(a, b), Is Null, IsNull(x), Not, And, Or, parentheses and the
// functions StartsWith, EndsWith and Contains.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Welrotec.StandIns;

namespace DevExpress.Data.Filtering
{
    internal class CriteriaParser : TokenReader
    {
        private static readonly Regex s_Token = new Regex(@"\s*(?:(?<str>'(?:[^']|'')*')|(?<prop>\[[^\]]*\])|(?<date>#[^#]*#)|(?<num>-?\d+(?:\.\d+)?)|(?<word>[A-Za-z_][\w.]*)|(?<sym><>|<=|>=|!=|==|[(),=<>?]))", RegexOptions.Compiled);

        private readonly object[] m_Parameters;
        private int m_Parameter;

        private CriteriaParser(string text, object[] parameters)
            : base(text, text.TrimEnd(), s_Token, new[] { "str", "prop", "date", "num", "word", "sym" })
        {
            m_Parameters = parameters ?? new object[0];
        }

        public static CriteriaOperator Parse(string text, object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var parser = new CriteriaParser(text, parameters);
            CriteriaOperator result = parser.ReadOr();
            if (!parser.AtEnd)
            {
                // Leftover text after a complete condition throws NotSupportedException in this
                // stub, and so do the other read errors below, whereas DevExpress'
                // CriteriaOperator.Parse throws CriteriaParserException.
                throw new NotSupportedException(text);
            }
            return result;
        }

        private CriteriaOperator ReadOr()
        {
            var operands = new List<CriteriaOperator> { ReadAnd() };
            while (Accept("Or") || Accept("||"))
            {
                operands.Add(ReadAnd());
            }
            return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.Or, operands.ToArray());
        }

        private CriteriaOperator ReadAnd()
        {
            var operands = new List<CriteriaOperator> { ReadNot() };
            while (Accept("And") || Accept("&&"))
            {
                operands.Add(ReadNot());
            }
            return operands.Count == 1 ? operands[0] : new GroupOperator(GroupOperatorType.And, operands.ToArray());
        }

        private CriteriaOperator ReadNot()
        {
            if (Accept("Not") || Accept("!"))
            {
                return new UnaryOperator(UnaryOperatorType.Not, ReadNot());
            }
            return ReadPredicate();
        }

        private CriteriaOperator ReadPredicate()
        {
            if (Accept("("))
            {
                CriteriaOperator inner = ReadOr();
                Expect(")");
                return inner;
            }
            CriteriaOperator left = ReadOperand();
            if (!(left is OperandProperty))
            {
                return left;
            }
            if (Accept("Is"))
            {
                bool not = Accept("Not");
                Expect("Null");
                var isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return not ? (CriteriaOperator)new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
            }
            if (Accept("In"))
            {
                Expect("(");
                var values = new List<CriteriaOperator>();
                do
                {
                    values.Add(ReadOperand());
                }
                while (Accept(","));
                Expect(")");
                return new InOperator(left, values);
            }
            if (Accept("Between"))
            {
                Expect("(");
                CriteriaOperator begin = ReadOperand();
                Expect(",");
                CriteriaOperator end = ReadOperand();
                Expect(")");
                return new BetweenOperator(left, begin, end);
            }
            BinaryOperatorType type;
            if (Accept("=") || Accept("=="))
            {
                type = BinaryOperatorType.Equal;
            }
            else if (Accept("<>") || Accept("!="))
            {
                type = BinaryOperatorType.NotEqual;
            }
            else if (Accept("<="))
            {
                type = BinaryOperatorType.LessOrEqual;
            }
            else if (Accept(">="))
            {
                type = BinaryOperatorType.GreaterOrEqual;
            }
            else if (Accept("<"))
            {
                type = BinaryOperatorType.Less;
            }
            else if (Accept(">"))
            {
                type = BinaryOperatorType.Greater;
            }
            else if (Accept("Like"))
            {
                type = BinaryOperatorType.Like;
            }
            else
            {
                throw new NotSupportedException(Text);
            }
            return new BinaryOperator(left, ReadOperand(), type);
        }

        /// <summary>
        /// A property, a value, or a function call (which is a condition).
        /// </summary>
        private CriteriaOperator ReadOperand()
        {
            KeyValuePair<string, string> token = Next();
            switch (token.Key)
            {
                case "prop":
                    return new OperandProperty(token.Value.Substring(1, token.Value.Length - 2));
                case "str":
                    return new ConstantValue(token.Value.Substring(1, token.Value.Length - 2).Replace("''", "'"));
                case "date":
                    return new ConstantValue(DateTime.Parse(token.Value.Trim('#'), CultureInfo.InvariantCulture));
                case "num":
                    // A number with a decimal point becomes a decimal here, whereas DevExpress'
                    // criteria language reads 1.5 as a double and needs the m suffix (1.5m) for a
                    // decimal. A whole number always goes to int.Parse, so one beyond the Int32
                    // range throws OverflowException.
                    return new ConstantValue(token.Value.Contains(".") ? (object)decimal.Parse(token.Value, CultureInfo.InvariantCulture) : int.Parse(token.Value, CultureInfo.InvariantCulture));
                case "sym":
                    if (token.Value == "?")
                    {
                        if (m_Parameter >= m_Parameters.Length)
                        {
                            throw new NotSupportedException(Text);
                        }
                        return new ConstantValue(m_Parameters[m_Parameter++]);
                    }
                    break;
                case "word":
                    if (string.Equals(token.Value, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(token.Value, "False", StringComparison.OrdinalIgnoreCase))
                    {
                        return new ConstantValue(bool.Parse(token.Value));
                    }
                    if (string.Equals(token.Value, "Null", StringComparison.OrdinalIgnoreCase))
                    {
                        return new ConstantValue(null);
                    }
                    if (Accept("("))
                    {
                        var arguments = new List<CriteriaOperator>();
                        if (!Accept(")"))
                        {
                            do
                            {
                                arguments.Add(ReadOperand());
                            }
                            while (Accept(","));
                            Expect(")");
                        }
                        if (string.Equals(token.Value, "IsNull", StringComparison.OrdinalIgnoreCase) && arguments.Count == 1)
                        {
                            return new UnaryOperator(UnaryOperatorType.IsNull, arguments[0]);
                        }
                        FunctionOperatorType function;
                        if (!Enum.TryParse(token.Value, true, out function))
                        {
                            throw new NotSupportedException(token.Value);
                        }
                        return new FunctionOperator(function, arguments.ToArray());
                    }
                    return new OperandProperty(token.Value);
            }
            throw new NotSupportedException(Text);
        }

        /// <summary>
        /// The text form of a value: 'text', a number, #date#, True/False, or ? for null.
        /// </summary>
        internal static string FormatValue(object value)
        {
            if (value == null)
            {
                return "?";
            }
            if (value is string || value is char || value is Guid || value is Enum)
            {
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            }
            if (value is DateTime)
            {
                return "#" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            if (value is bool)
            {
                return (bool)value ? "True" : "False";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text form of an operand of a condition: a group or a negation in parentheses.
        /// </summary>
        internal static string FormatOperand(CriteriaOperator operand)
        {
            string text = operand.ToString();
            return operand is GroupOperator ? "(" + text + ")" : text;
        }
    }
}
