/*
 * Converts between JSON text and plain .NET values, in two separate directions. Deserialize makes
 * one Reader and reads one value with it. Every Read method moves the Reader's single cursor past
 * what it took, and afterwards only whitespace may remain. A FormatException raised anywhere in
 * that descent becomes a null result. Serialize walks the value recursively through Write, which
 * picks a form by runtime type and appends to one shared StringBuilder, with WriteString escaping
 * every string and key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Common.MiniJSON
{
    /// <summary>
    /// The game's JSON reader and writer. Deserialize gives objects as Dictionary&lt;string,object&gt;,
    /// arrays as List&lt;object&gt;, whole numbers as boxed Int32 (Int64, then Double, past its
    /// range), numbers with a fraction or exponent as boxed Single, and null for text that is not
    /// JSON: the config parsers unbox with (Int32) and (Single) directly.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                Reader reader = new Reader(json);
                object value = reader.ReadValue();
                // Trailing text makes the whole input invalid: for "[1] x" ReadValue returns the
                // list, AtEnd stops at 'x', and the result is null.
                return reader.AtEnd() ? value : null;
            }
            catch (FormatException)
            {
                // Errors in numbers, escapes and structure all come out as FormatException, so
                // this one catch turns every malformed input into null.
                return null;
            }
        }

        /// <summary>
        /// Writes IDictionary as objects, IList as arrays, numbers in invariant culture, and any
        /// other object as the string of its ToString().
        /// </summary>
        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        /// <summary>
        /// The type tests run in order, so string and char come before the collection tests and
        /// bool before the numbers. Each value takes the first form that matches, and a dictionary
        /// key is always written as a string through its ToString.
        /// </summary>
        private static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(sb, value.ToString());
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                bool first = true;
                sb.Append('{');
                foreach (DictionaryEntry kv in (IDictionary)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, kv.Key.ToString());
                    sb.Append(':');
                    Write(sb, kv.Value);
                }
                sb.Append('}');
            }
            else if (value is IList)
            {
                bool first = true;
                sb.Append('[');
                foreach (object item in (IList)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
            {
                // Invariant culture keeps '.' as the decimal point on every machine, so 2.5f is
                // written as 2.5 and not as 2,5.
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, value.ToString());
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// Recursive descent over the text; any fault throws FormatException.
        /// </summary>
        private class Reader
        {
            private readonly string _s;
            /// <summary>
            /// Position of the next unread character. ReadValue and the typed readers leave it just
            /// past what they consumed, and AtEnd compares it with the length.
            /// </summary>
            private int _i;

            public Reader(string s)
            {
                _s = s;
            }

            public bool AtEnd()
            {
                SkipSpace();
                return _i == _s.Length;
            }

            public object ReadValue()
            {
                SkipSpace();
                if (_i >= _s.Length)
                    throw new FormatException("unexpected end");
                char c = _s[_i];
                // The first non-space character alone picks the reader, and each typed reader
                // starts with _i still on that character.
                switch (c)
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        // A leading '+' or '.' is not accepted here, so "+1" and ".5" throw.
                        if (c == '-' || (c >= '0' && c <= '9'))
                            return ReadNumber();
                        throw new FormatException("unexpected '" + c + "'");
                }
            }

            private Dictionary<string, object> ReadObject()
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                // Steps over the '{' that ReadValue saw.
                _i++;
                SkipSpace();
                if (Peek() == '}')
                {
                    _i++;
                    return dic;
                }
                while (true)
                {
                    SkipSpace();
                    // A trailing comma fails here: in {"a":1,} the loop comes back after the
                    // comma, finds '}' where a key should be, and throws.
                    if (Peek() != '"')
                        throw new FormatException("key expected");
                    string key = ReadString();
                    SkipSpace();
                    Take(':');
                    // A repeated key keeps the last value.
                    dic[key] = ReadValue();
                    SkipSpace();
                    if (Peek() == ',')
                    {
                        _i++;
                        continue;
                    }
                    Take('}');
                    return dic;
                }
            }

            private List<object> ReadArray()
            {
                List<object> list = new List<object>();
                _i++;
                SkipSpace();
                if (Peek() == ']')
                {
                    _i++;
                    return list;
                }
                while (true)
                {
                    // ReadValue throws on a ']' right after a comma, so [1,] is rejected as well.
                    list.Add(ReadValue());
                    SkipSpace();
                    if (Peek() == ',')
                    {
                        _i++;
                        continue;
                    }
                    Take(']');
                    return list;
                }
            }

            private string ReadString()
            {
                StringBuilder sb = new StringBuilder();
                // Steps over the opening quote. Raw control characters inside the string are kept
                // as they are.
                _i++;
                while (true)
                {
                    if (_i >= _s.Length)
                        throw new FormatException("unterminated string");
                    char c = _s[_i++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (_i >= _s.Length)
                        throw new FormatException("unterminated string");
                    c = _s[_i++];
                    switch (c)
                    {
                        case '"': case '\\': case '/': sb.Append(c); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Four characters must remain after the 'u'. int.Parse then throws
                            // FormatException for any non-hex character among them, which
                            // Deserialize turns into null.
                            if (_i + 4 > _s.Length)
                                throw new FormatException("bad \\u escape");
                            sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            _i += 4;
                            break;
                        default:
                            throw new FormatException("bad escape");
                    }
                }
            }

            private object ReadNumber()
            {
                int start = _i;
                bool fraction = false;
                // Takes any run of sign, digit, point and exponent characters without checking
                // their order. The parses below reject a malformed run with FormatException.
                while (_i < _s.Length && "+-0123456789.eE".IndexOf(_s[_i]) >= 0)
                {
                    if (_s[_i] == '.' || _s[_i] == 'e' || _s[_i] == 'E')
                        fraction = true;
                    _i++;
                }
                string text = _s.Substring(start, _i - start);
                // A point or exponent anywhere in the run makes the value a Single: "1e5" gives
                // 100000f and "2.5" gives 2.5f.
                if (fraction)
                    return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                long l;
                // A whole number too long for Int64, such as a 20-digit one, falls back to Double.
                // A malformed run like "1-2" fails both parses and throws.
                if (!long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                // The value narrows to Int32 when it fits: "-7" boxes as Int32 -7, while
                // "3000000000" stays Int64.
                if (l >= int.MinValue && l <= int.MaxValue)
                    return (int)l;
                return l;
            }

            private void Expect(string word)
            {
                // CompareOrdinal compares only what is left of the text. A cut-off literal like
                // "tru" at the end therefore differs from "true" and throws, instead of reading
                // past the end.
                if (string.CompareOrdinal(_s, _i, word, 0, word.Length) != 0)
                    throw new FormatException(word + " expected");
                _i += word.Length;
            }

            private void Take(char c)
            {
                if (Peek() != c)
                    throw new FormatException("'" + c + "' expected");
                _i++;
            }

            /// <summary>
            /// Returning '\0' at the end lets callers compare without a bounds check. No expected
            /// character is '\0', so the comparison fails and the caller throws its
            /// FormatException.
            /// </summary>
            private char Peek()
            {
                return _i < _s.Length ? _s[_i] : '\0';
            }

            private void SkipSpace()
            {
                // char.IsWhiteSpace accepts more than JSON's four whitespace characters, so any
                // Unicode space between tokens is skipped too.
                while (_i < _s.Length && char.IsWhiteSpace(_s[_i]))
                    _i++;
            }
        }
    }
}
