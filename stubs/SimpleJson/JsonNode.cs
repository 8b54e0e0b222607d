// Stand-in for the SimpleJson library (a renamed SimpleJSON: JsonNode/JsonArray/JsonObject) that no registry serves: a real JSON tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJson
{
    public abstract class JsonNode
    {
        /// <summary>
        /// A missing key reads as a Missing value that compares equal to null, and assigning
        /// through that value does nothing. So node["a"]["b"] = x stores nothing when "a" is
        /// absent. SimpleJSON instead returns a lazy creator whose assignment adds the missing
        /// object. The same holds for the int indexer past the end.
        /// </summary>
        public virtual JsonNode this[string key]
        {
            get { return new JsonValue(null, JsonValue.Missing); }
            set { }
        }

        public virtual JsonNode this[int index]
        {
            get { return new JsonValue(null, JsonValue.Missing); }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual void Add(string key, JsonNode item)
        {
        }

        public void Add(JsonNode item)
        {
            Add(null, item);
        }

        internal virtual bool IsNull
        {
            get { return false; }
        }

        internal virtual string CompareText
        {
            get { return ToString(); }
        }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Two objects or arrays count as equal here when their JSON text is the same. SimpleJSON
        /// compares objects and arrays by reference, so two separately built trees with the same
        /// content are not equal there.
        /// </summary>
        public static bool operator ==(JsonNode a, object b)
        {
            bool aNull = a is null || a.IsNull;
            JsonNode node = b as JsonNode;
            bool bNull = b is null || (node is object && node.IsNull);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            if (b is string s)
            {
                return a.CompareText == s;
            }
            return node is object && a.CompareText == node.CompareText;
        }

        public static bool operator !=(JsonNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator JsonNode(string s)
        {
            return new JsonValue(s, s == null ? JsonValue.Null : JsonValue.String);
        }

        public static implicit operator JsonNode(int n)
        {
            return new JsonValue(n.ToString(CultureInfo.InvariantCulture), JsonValue.Number);
        }

        public static implicit operator JsonNode(float n)
        {
            return new JsonValue(n.ToString("R", CultureInfo.InvariantCulture), JsonValue.Number);
        }

        public static implicit operator JsonNode(bool b)
        {
            return new JsonValue(b ? "true" : "false", JsonValue.Bool);
        }

        public static implicit operator string(JsonNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator double(JsonNode d)
        {
            double v;
            return d == null || !double.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? 0 : v;
        }

        public static implicit operator float(JsonNode d)
        {
            return (float)(double)d;
        }

        public static implicit operator int(JsonNode d)
        {
            int v;
            return d != null && int.TryParse(d.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)(double)d;
        }

        public static implicit operator long(JsonNode d)
        {
            long v;
            return d != null && long.TryParse(d.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)(double)d;
        }

        public static implicit operator bool(JsonNode d)
        {
            bool v;
            return d != null && (bool.TryParse(d.Value, out v) ? v : (double)d != 0);
        }

        public static JsonNode Parse(string json)
        {
            int i = 0;
            return ParseValue(json, ref i);
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == '\uFEFF'))
            {
                i++;
            }
        }

        static void Expect(string s, ref int i, char c)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length || s[i] != c)
            {
                throw new FormatException("JSON: expected '" + c + "' at " + i);
            }
            i++;
        }

        static JsonNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
            {
                throw new FormatException("JSON: unexpected end");
            }
            char c = s[i];
            if (c == '{')
            {
                JsonObject obj = new JsonObject();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}')
                {
                    i++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref i);
                    string key = ParseString(s, ref i);
                    Expect(s, ref i, ':');
                    obj[key] = ParseValue(s, ref i);
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    Expect(s, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                JsonArray arr = new JsonArray();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == ']')
                {
                    i++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    Expect(s, ref i, ']');
                    return arr;
                }
            }
            if (c == '"')
            {
                return new JsonValue(ParseString(s, ref i), JsonValue.String);
            }
            int start = i;
            while (i < s.Length && ",:]} \t\r\n".IndexOf(s[i]) < 0)
            {
                i++;
            }
            string token = s.Substring(start, i - start);
            if (token == "true" || token == "false")
            {
                return new JsonValue(token, JsonValue.Bool);
            }
            if (token == "null")
            {
                return new JsonValue(null, JsonValue.Null);
            }
            double d;
            // A bare word other than true, false, null or a number throws a FormatException here.
            // SimpleJSON keeps such a word as a string.
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new FormatException("JSON: bad value '" + token + "' at " + start);
            }
            return new JsonValue(token, JsonValue.Number);
        }

        static string ParseString(string s, ref int i)
        {
            if (i >= s.Length || s[i] != '"')
            {
                throw new FormatException("JSON: expected string at " + i);
            }
            StringBuilder sb = new StringBuilder();
            i++;
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
            if (i >= s.Length)
            {
                throw new FormatException("JSON: unterminated string");
            }
            i++;
            return sb.ToString();
        }

        internal static void WriteString(StringBuilder sb, string s)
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
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    // A string, number, bool or null leaf; Missing is what an absent key or index reads as.
    class JsonValue : JsonNode
    {
        internal const int String = 0, Number = 1, Bool = 2, Null = 3, Missing = 4;
        readonly string text;
        readonly int kind;

        internal JsonValue(string text, int kind)
        {
            this.text = text;
            this.kind = kind;
        }

        public override string Value
        {
            get { return text ?? ""; }
        }

        internal override bool IsNull
        {
            get { return kind >= Null; }
        }

        internal override string CompareText
        {
            get { return Value; }
        }

        internal override void Write(StringBuilder sb)
        {
            if (kind == String)
            {
                WriteString(sb, text);
            }
            else
            {
                sb.Append(kind >= Null ? "null" : text);
            }
        }
    }

    public class JsonArray : JsonNode
    {
        readonly List<JsonNode> list = new List<JsonNode>();

        public override JsonNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : base[index]; }
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    list[index] = value ?? (JsonNode)(string)null;
                }
                else
                {
                    Add(value);
                }
            }
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override void Add(string key, JsonNode item)
        {
            list.Add(item ?? (JsonNode)(string)null);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JsonObject : JsonNode
    {
        readonly Dictionary<string, JsonNode> dict = new Dictionary<string, JsonNode>();

        public override JsonNode this[string key]
        {
            get
            {
                JsonNode node;
                return dict.TryGetValue(key, out node) ? node : base[key];
            }
            set { dict[key] = value ?? (JsonNode)(string)null; }
        }

        public override int Count
        {
            get { return dict.Count; }
        }

        public ICollection<string> Keys
        {
            get { return dict.Keys; }
        }

        public override void Add(string key, JsonNode item)
        {
            this[key ?? Guid.NewGuid().ToString()] = item;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JsonNode> pair in dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }
}
