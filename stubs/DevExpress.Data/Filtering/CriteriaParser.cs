// Replacement for DevExpress' criteria language (not served by any registry here): reads the text form of a
// condition, as CriteriaOperator.ToString writes it, into criteria operators. It reads [Property] and bare
// property names, 'text', numbers, #date#, True/False, ? (the parameters in order), the comparisons
// = <> != < <= > >= and Like, In (...), Between(a, b), Is Null, IsNull(x), Not, And, Or, parentheses and the
// functions StartsWith, EndsWith and Contains.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    internal class CriteriaParser
    {
        private static readonly Regex s_Token = new Regex(@"\s*(?:(?<str>'(?:[^']|'')*')|(?<prop>\[[^\]]*\])|(?<date>#[^#]*#)|(?<num>-?\d+(?:\.\d+)?)|(?<word>[A-Za-z_][\w.]*)|(?<sym><>|<=|>=|!=|==|[(),=<>?]))", RegexOptions.Compiled);

        private readonly List<KeyValuePair<string, string>> m_Tokens = new List<KeyValuePair<string, string>>();
        private readonly object[] m_Parameters;
        private readonly string m_Text;
        private int m_Position;
        private int m_Parameter;

        private CriteriaParser(string text, object[] parameters)
        {
            m_Text = text;
            m_Parameters = parameters ?? new object[0];
            int index = 0;
            string trimmed = text.TrimEnd();
            while (index < trimmed.Length)
            {
                Match token = s_Token.Match(trimmed, index);
                if (!token.Success || token.Index != index)
                {
                    throw new NotSupportedException(text);
                }
                string kind = new[] { "str", "prop", "date", "num", "word", "sym" }.First(k => token.Groups[k].Success);
                m_Tokens.Add(new KeyValuePair<string, string>(kind, token.Groups[kind].Value));
                index += token.Length;
            }
        }

        public static CriteriaOperator Parse(string text, object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var parser = new CriteriaParser(text, parameters);
            CriteriaOperator result = parser.ReadOr();
            if (parser.m_Position < parser.m_Tokens.Count)
            {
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
                throw new NotSupportedException(m_Text);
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
                    return new ConstantValue(token.Value.Contains(".") ? (object)decimal.Parse(token.Value, CultureInfo.InvariantCulture) : int.Parse(token.Value, CultureInfo.InvariantCulture));
                case "sym":
                    if (token.Value == "?")
                    {
                        if (m_Parameter >= m_Parameters.Length)
                        {
                            throw new NotSupportedException(m_Text);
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
            throw new NotSupportedException(m_Text);
        }

        private KeyValuePair<string, string> Next()
        {
            if (m_Position >= m_Tokens.Count)
            {
                throw new NotSupportedException(m_Text);
            }
            return m_Tokens[m_Position++];
        }

        private bool Accept(string text)
        {
            if (m_Position < m_Tokens.Count && (m_Tokens[m_Position].Key == "word" || m_Tokens[m_Position].Key == "sym")
                && string.Equals(m_Tokens[m_Position].Value, text, StringComparison.OrdinalIgnoreCase))
            {
                m_Position++;
                return true;
            }
            return false;
        }

        private void Expect(string text)
        {
            if (!Accept(text))
            {
                throw new NotSupportedException(m_Text);
            }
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
