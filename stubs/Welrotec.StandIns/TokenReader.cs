// The token reading under the stand-ins' small parsers (the criteria language of the DevExpress.Data.Filtering
// replacement and the database stand-in's T-SQL SELECT statements): it cuts a text into tokens with the parser's
// pattern, each token named by the pattern's group that matched it, and reads them in order for the parser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welrotec.StandIns
{
    /// <summary>
    /// The tokens of a text, cut by a pattern, and the reading position in them; a text it can't read throws
    /// NotSupportedException naming the text.
    /// </summary>
    public abstract class TokenReader
    {
        private readonly List<KeyValuePair<string, string>> m_Tokens = new List<KeyValuePair<string, string>>();
        private readonly string m_Text;

        /// <summary>
        /// Cuts <paramref name="read"/> (the text, or the part of it to read) into tokens: the pattern is matched
        /// at each place in turn, and a token is the value of the first of <paramref name="kinds"/> (the pattern's
        /// named groups) that matched, keyed by that name.
        /// </summary>
        protected TokenReader(string text, string read, Regex pattern, string[] kinds)
        {
            m_Text = text;
            int index = 0;
            while (index < read.Length)
            {
                Match token = pattern.Match(read, index);
                if (!token.Success || token.Index != index)
                {
                    throw new NotSupportedException(text);
                }
                string kind = kinds.First(k => token.Groups[k].Success);
                m_Tokens.Add(new KeyValuePair<string, string>(kind, token.Groups[kind].Value));
                index += token.Length;
            }
        }

        /// <summary>
        /// The text read.
        /// </summary>
        protected string Text
        {
            get { return m_Text; }
        }

        /// <summary>
        /// The index of the next token to read.
        /// </summary>
        protected int Position { get; set; }

        /// <summary>
        /// Whether every token has been read.
        /// </summary>
        protected bool AtEnd
        {
            get { return Position >= m_Tokens.Count; }
        }

        /// <summary>
        /// The next token, read.
        /// </summary>
        protected KeyValuePair<string, string> Next()
        {
            if (AtEnd)
            {
                throw new NotSupportedException(m_Text);
            }
            return m_Tokens[Position++];
        }

        /// <summary>
        /// Whether the next token is the word, in any case.
        /// </summary>
        protected bool IsWord(string word)
        {
            return !AtEnd && m_Tokens[Position].Key == "word" && string.Equals(m_Tokens[Position].Value, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the next token where it is the word or symbol (a word in any case).
        /// </summary>
        protected bool Accept(string text)
        {
            if (!AtEnd && (m_Tokens[Position].Key == "word" || m_Tokens[Position].Key == "sym")
                && string.Equals(m_Tokens[Position].Value, text, StringComparison.OrdinalIgnoreCase))
            {
                Position++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the next token, which must be the word or symbol.
        /// </summary>
        protected void Expect(string text)
        {
            if (!Accept(text))
            {
                throw new NotSupportedException(m_Text);
            }
        }

        /// <summary>
        /// Passes over the tokens up to the word (or to the end).
        /// </summary>
        protected void SkipTo(string word)
        {
            while (!AtEnd && !IsWord(word))
            {
                Position++;
            }
        }
    }
}
