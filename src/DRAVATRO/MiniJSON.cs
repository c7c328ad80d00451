/*
 * Reads and writes JSON text. Deserialize moves one shared position index through ParseValue,
 * which looks at the first non-space character and hands off to the object, array or string
 * reader, or to the reader for bare tokens and numbers. Every reader returns false on bad input,
 * and that false travels back up so Deserialize yields null. Serialize walks dictionaries, lists
 * and scalars recursively, using the invariant culture for numbers. JsonResultExtensions turns
 * parsed values into a string or int whichever JSON type they arrived as.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DRAVATRO.MiniJSON
{
    /// <summary>
    /// MiniJSON's API: Deserialize gives Dictionary&lt;string, object&gt;, List&lt;object&gt;, a boxed long for whole numbers,
    /// double for others, string (escapes decoded), bool or null; null too when the text is not JSON.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            int pos = 0;
            object value;
            // Reads one value starting at position 0; a parse failure and a literal null both come
            // back as null.
            return ParseValue(json, ref pos, out value) ? value : null;
        }

        public static string Serialize(object obj)
        {
            StringBuilder sb = new StringBuilder();
            SerializeValue(sb, obj);
            return sb.ToString();
        }

        // ---- parsing ----

        private static void SkipSpace(string s, ref int pos)
        {
            // Uses char.IsWhiteSpace, so any Unicode space counts, not only the four that JSON
            // itself defines.
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        private static bool ParseValue(string s, ref int pos, out object value)
        {
            value = null;
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
                return false;
            switch (s[pos])
            {
                case '{': return ParseObject(s, ref pos, out value);
                case '[': return ParseArray(s, ref pos, out value);
                case '"':
                    string str;
                    bool ok = ParseString(s, ref pos, out str);
                    value = str;
                    return ok;
            }
            int start = pos;
            // A bare token runs up to a separator, a closing bracket or whitespace, so in
            // "[12,true]" the tokens are "12" and "true".
            while (pos < s.Length && ",:]}".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos]))
                pos++;
            string token = s.Substring(start, pos - start);
            switch (token)
            {
                case "true": value = true; return true;
                case "false": value = false; return true;
                // A literal null succeeds and leaves value as null.
                case "null": return true;
            }
            long l;
            double d;
            // A token with no dot or exponent becomes a long ("-5" gives -5); otherwise a double
            // ("1e3" gives 1000.0). An empty or unreadable token fails, so "[1,]" is rejected.
            if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0
                && long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                value = l;
            else if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                value = d;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Reached with pos on the opening brace, which the increment below skips.
        /// </summary>
        private static bool ParseObject(string s, ref int pos, out object value)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            value = dict;
            pos++;
            SkipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return true;
            }
            while (true)
            {
                string key;
                object item;
                SkipSpace(s, ref pos);
                // Keys must be quoted strings; a trailing comma before } fails here, because } is
                // not a quote.
                if (pos >= s.Length || s[pos] != '"' || !ParseString(s, ref pos, out key))
                    return false;
                SkipSpace(s, ref pos);
                if (pos >= s.Length || s[pos++] != ':' || !ParseValue(s, ref pos, out item))
                    return false;
                // When a key repeats, the later value replaces the earlier one.
                dict[key] = item;
                if (!NextItem(s, ref pos, '}', out bool closed))
                    return false;
                if (closed)
                    return true;
            }
        }

        private static bool ParseArray(string s, ref int pos, out object value)
        {
            List<object> list = new List<object>();
            value = list;
            pos++;
            SkipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == ']')
            {
                pos++;
                return true;
            }
            while (true)
            {
                object item;
                if (!ParseValue(s, ref pos, out item))
                    return false;
                list.Add(item);
                if (!NextItem(s, ref pos, ']', out bool closed))
                    return false;
                if (closed)
                    return true;
            }
        }

        /// <summary>Reads the ',' or the closing character that follows an item.</summary>
        private static bool NextItem(string s, ref int pos, char close, out bool closed)
        {
            SkipSpace(s, ref pos);
            // Consumes either the separator or the closing character; running out of text before
            // either is a failure.
            closed = pos < s.Length && s[pos] == close;
            if (pos >= s.Length || (!closed && s[pos] != ','))
                return false;
            pos++;
            return true;
        }

        private static bool ParseString(string s, ref int pos, out string value)
        {
            StringBuilder sb = new StringBuilder();
            value = null;
            // Starts past the opening quote and leaves pos just after the closing one; text that
            // ends without a closing quote fails.
            for (pos++; pos < s.Length; pos++)
            {
                char c = s[pos];
                if (c == '"')
                {
                    pos++;
                    value = sb.ToString();
                    return true;
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (++pos >= s.Length)
                    return false;
                switch (s[pos])
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 >= s.Length || !int.TryParse(s.Substring(pos + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            return false;
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    // Any other escaped character is kept as itself, so "\q" reads as "q".
                    default: sb.Append(s[pos]); break; // \" \\ \/
                }
            }
            return false;
        }

        // ---- serializing ----

        private static void SerializeValue(StringBuilder sb, object value)
        {
            // The order matters: string, char and bool are checked before the collection and
            // number cases they would otherwise fall into.
            if (value == null)
                sb.Append("null");
            else if (value is string || value is char)
                SerializeString(sb, value.ToString());
            else if (value is bool)
                sb.Append((bool)value ? "true" : "false");
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                bool first = true;
                sb.Append('{');
                // Keys are written through ToString and quoted whatever their type, so an int key
                // 3 becomes "3".
                foreach (object key in dict.Keys)
                {
                    if (!first)
                        sb.Append(',');
                    SerializeString(sb, key.ToString());
                    sb.Append(':');
                    SerializeValue(sb, dict[key]);
                    first = false;
                }
                sb.Append('}');
            }
            else if (value is IList)
            {
                bool first = true;
                sb.Append('[');
                foreach (object item in (IList)value)
                {
                    if (!first)
                        sb.Append(',');
                    SerializeValue(sb, item);
                    first = false;
                }
                sb.Append(']');
            }
            else if (value is float || value is double || value is decimal)
                sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            else if (value.GetType().IsPrimitive) // the integer types (bool, char and floats are handled above)
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else
                SerializeString(sb, value.ToString());
        }

        private static void SerializeString(StringBuilder sb, string str)
        {
            sb.Append('"');
            foreach (char c in str)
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
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>Reads MiniJSON results whose JSON type may vary (a number sent as text, a whole number as double).</summary>
    public static class JsonResultExtensions
    {
        public static string ResultToString(this object value)
        {
            if (value == null)
                return null;
            if (value is string)
                return (string)value;
            // Booleans and collections are turned back into JSON text, so true gives "true" and a
            // list gives its bracketed form.
            if (value is bool || value is IDictionary || value is IList)
                return Json.Serialize(value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int ResultToInt(this object value)
        {
            if (value == null)
                return 0;
            if (value is long)
                return (int)(long)value;
            if (value is int)
                return (int)value;
            // A double is cut toward zero, so 2.9 gives 2 and -2.9 gives -2.
            if (value is double)
                return (int)(double)value;
            if (value is bool)
                return (bool)value ? 1 : 0;
            // Other types and strings go through text: "42" gives 42, "3.7" gives 3, and
            // unreadable text gives 0.
            string text = value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
            int i;
            double d;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return (int)d;
            return 0;
        }
    }
}
