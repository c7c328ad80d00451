using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON node with the v1.4-era JSONObject API (Defective Studios).
/// Strings are kept raw: nothing is escaped on Print and nothing is unescaped on parse; the game escapes quotes itself
/// (GameDataManager.EscapeClues / PlaceQuotes). Numbers print as invariant-culture text that int.Parse / float.Parse read back.
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();  // items of an ARRAY or OBJECT; never null
    public List<string> keys = new List<string>();          // an OBJECT's keys, parallel to list
    public string str;
    public float n;
    public bool useInt;  // a whole number, kept exactly in i
    public long i;
    public bool b;

    public bool IsNull { get { return type == Type.NULL; } }

    public JSONObject() { }
    public JSONObject(Type t) { type = t; }
    public JSONObject(bool v) { type = Type.BOOL; b = v; }
    public JSONObject(float v) { type = Type.NUMBER; n = v; }
    /// <summary>
    /// Routed through long so that whole ints print exactly from i.
    /// </summary>
    public JSONObject(int v) : this((long)v) { }
    /// <summary>
    /// n mirrors i for readers of n, rounded to float: 16777217 gives n = 16777216 while i stays
    /// exact.
    /// </summary>
    public JSONObject(long v) { type = Type.NUMBER; useInt = true; i = v; n = v; }
    public JSONObject(string json)
    {
        Parse(json);
    }

    public static JSONObject Create() { return new JSONObject(); }
    public static JSONObject Create(Type t) { return new JSONObject(t); }
    public static JSONObject Create(bool v) { return new JSONObject(v); }
    public static JSONObject Create(float v) { return new JSONObject(v); }
    public static JSONObject Create(int v) { return new JSONObject(v); }
    public static JSONObject Create(long v) { return new JSONObject(v); }
    /// <summary>maxDepth, storeExcessLevels and strict are v1.4's: every caller passes their defaults (no depth limit, not strict), so the parse ignores them.</summary>
    public static JSONObject Create(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        return new JSONObject(json);
    }
    public static JSONObject CreateStringObject(string v) { return new JSONObject(Type.STRING) { str = v }; }

    /// <summary>True for any instance. As in v1.4 it makes overloads taking bool win: write (object)json to a TextWriter.</summary>
    public static implicit operator bool(JSONObject o) { return o != null; }

    // ---- building ----

    /// <summary>Appends to the list; a node that is not an ARRAY becomes one (an OBJECT loses its keys).</summary>
    public void Add(JSONObject obj)
    {
        // A null item is ignored, not added as a JSON null.
        if (obj == null)
            return;
        if (type != Type.ARRAY)
        {
            keys.Clear();
            type = Type.ARRAY;
        }
        list.Add(obj);
    }
    public void Add(int v) { Add(Create(v)); }

    /// <summary>Appends a named field; a node that is not an OBJECT becomes one (an ARRAY's items get the keys "0", "1", ...).</summary>
    public void AddField(string name, JSONObject obj)
    {
        if (obj == null)
            return;
        if (type != Type.OBJECT)
        {
            for (int k = keys.Count; k < list.Count; k++)
                keys.Add(k.ToString(CultureInfo.InvariantCulture));
            type = Type.OBJECT;
        }
        // Duplicate names are kept, and GetField finds the first.
        keys.Add(name);
        list.Add(obj);
    }
    public void AddField(string name, bool v) { AddField(name, Create(v)); }
    public void AddField(string name, float v) { AddField(name, Create(v)); }
    public void AddField(string name, int v) { AddField(name, Create(v)); }
    public void AddField(string name, string v) { AddField(name, CreateStringObject(v)); }

    public JSONObject GetField(string name)
    {
        int k = IndexOfKey(name);
        return k < 0 ? null : list[k];
    }

    public bool HasField(string name) { return IndexOfKey(name) >= 0; }

    private int IndexOfKey(string name)
    {
        // Only an OBJECT has fields.
        return type == Type.OBJECT ? keys.IndexOf(name) : -1;
    }

    public void Clear()
    {
        type = Type.NULL;
        list.Clear();
        keys.Clear();
        str = null;
        n = 0;
        i = 0;
        useInt = false;
        b = false;
    }

    // ---- printing ----

    public string Print(bool pretty = false)
    {
        StringBuilder sb = new StringBuilder();
        Print(sb, pretty, 0);
        return sb.ToString();
    }

    public override string ToString() { return Print(); }

    private void Print(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            // A null str prints as "". Quotes inside str are not escaped, so the text must already
            // be valid inside a JSON string.
            case Type.STRING: sb.Append('"').Append(str).Append('"'); break;
            case Type.NUMBER: sb.Append(NumberText()); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.NULL: sb.Append("null"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObject = type == Type.OBJECT;
                sb.Append(isObject ? '{' : '[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                        sb.Append(',');
                    if (pretty)
                        sb.Append('\n').Append('\t', depth + 1);
                    if (isObject)
                        sb.Append('"').Append(keys[k]).Append(pretty ? "\" : " : "\":");
                    list[k].Print(sb, pretty, depth + 1);
                }
                // Empty containers print as "{}" or "[]" even when pretty.
                if (pretty && list.Count > 0)
                    sb.Append('\n').Append('\t', depth);
                sb.Append(isObject ? '}' : ']');
                break;
        }
    }

    private string NumberText()
    {
        if (useInt)
            return i.ToString(CultureInfo.InvariantCulture);
        if (float.IsNaN(n) || float.IsInfinity(n))
            return n.ToString(CultureInfo.InvariantCulture); // "NaN", "Infinity", "-Infinity", as v1.4
        // Whole floats print without a decimal point, so 3f reads back with int.Parse as 3. The
        // bound keeps the cast inside long's range.
        if (n == Math.Floor(n) && Math.Abs(n) < 9e18f)
            return ((long)n).ToString(CultureInfo.InvariantCulture);
        // "R" prints text that reads back to the same float, such as "0.1".
        return n.ToString("R", CultureInfo.InvariantCulture);
    }

    // ---- parsing ----

    private void Parse(string text)
    {
        // Null, empty or blank text leaves a NULL node.
        if (string.IsNullOrWhiteSpace(text))
            return;
        int pos = 0;
        // Text after the first value is ignored, so "1 x" parses as 1. Invalid text leaves the
        // node NULL, with nothing partly filled.
        JSONObject parsed = ParseValue(text, ref pos);
        if (parsed != null)
            CopyFrom(parsed);
    }

    private void CopyFrom(JSONObject o)
    {
        // The lists are taken over from the parsed node, which is then dropped.
        type = o.type; list = o.list; keys = o.keys; str = o.str; n = o.n; useInt = o.useInt; i = o.i; b = o.b;
    }

    private static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            pos++;
    }

    /// <summary>Parses the value at pos and moves pos past it; null when the text is not JSON.</summary>
    private static JSONObject ParseValue(string s, ref int pos)
    {
        SkipSpace(s, ref pos);
        if (pos >= s.Length)
            return null;
        char c = s[pos];
        if (c == '"')
        {
            string raw = ReadRawString(s, ref pos);
            return raw == null ? null : CreateStringObject(raw);
        }
        if (c == '{' || c == '[')
            return ParseContainer(s, ref pos);

        int start = pos;
        // A bare token runs up to a separator or whitespace.
        while (pos < s.Length && ",:]}".IndexOf(s[pos]) < 0 && !char.IsWhiteSpace(s[pos]))
            pos++;
        string token = s.Substring(start, pos - start);
        // Literals match in any case, so "TRUE" gives true.
        if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase))
            return Create(true);
        if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase))
            return Create(false);
        if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
            return Create(Type.NULL);
        long l;
        // Integers try long first so they stay exact. A number too big for long, or one like "1.5"
        // or "1e3", falls through to float.
        if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
            return Create(l);
        float f;
        if (float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            return Create(f);
        // Any other token, such as "abc", fails the whole parse.
        return null;
    }

    /// <summary>Returns the characters between the quote at pos and its closing quote, unchanged (a quote after a backslash does not close).</summary>
    private static string ReadRawString(string s, ref int pos)
    {
        int start = ++pos;
        for (; pos < s.Length; pos++)
        {
            // The character after a backslash is skipped, so \" does not close the string; escapes
            // stay in str as written.
            if (s[pos] == '\\')
                pos++;
            else if (s[pos] == '"')
            {
                pos++;
                return s.Substring(start, pos - 1 - start);
            }
        }
        // An unclosed string fails the parse.
        return null;
    }

    private static JSONObject ParseContainer(string s, ref int pos)
    {
        bool isObject = s[pos] == '{';
        char close = isObject ? '}' : ']';
        JSONObject result = Create(isObject ? Type.OBJECT : Type.ARRAY);
        pos++;
        SkipSpace(s, ref pos);
        if (pos < s.Length && s[pos] == close)
        {
            pos++;
            return result;
        }
        while (true)
        {
            string key = null;
            if (isObject)
            {
                SkipSpace(s, ref pos);
                // Keys must be quoted.
                if (pos >= s.Length || s[pos] != '"')
                    return null;
                key = ReadRawString(s, ref pos);
                SkipSpace(s, ref pos);
                if (key == null || pos >= s.Length || s[pos] != ':')
                    return null;
                pos++;
            }
            JSONObject child = ParseValue(s, ref pos);
            if (child == null)
                return null;
            if (isObject)
                result.keys.Add(key);
            result.list.Add(child);
            SkipSpace(s, ref pos);
            // Text that ends inside a container fails.
            if (pos >= s.Length)
                return null;
            // Each item must be followed by the closing bracket or a comma. "[1,]" fails because
            // the empty token after the comma is not a value.
            if (s[pos++] == close)
                return result;
            if (s[pos - 1] != ',')
                return null;
        }
    }
}
