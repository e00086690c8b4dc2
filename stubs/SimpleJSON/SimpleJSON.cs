// Stand-in for SimpleJSON (JSON library, not available here): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A missing child reads as empty and equal to null; writing through it creates it.
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazy(this, key); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazy(this, index.ToString(CultureInfo.InvariantCulture)); }
        }

        public virtual int Count { get { return 0; } }

        public virtual string Value
        {
            get { return ""; }
            set { Set(value, true); }
        }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)AsFloat; }
            set { Set(value.ToString(CultureInfo.InvariantCulture), false); }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
            set { Set(value.ToString(CultureInfo.InvariantCulture), false); }
        }

        public bool AsBool
        {
            // Text other than true or false, in any letter case, reads as false here, while
            // SimpleJSON reads any other non-empty value as true.
            get { bool v; return bool.TryParse(Value, out v) && v; }
            set { Set(value ? "true" : "false", false); }
        }

        protected virtual void Set(string value, bool quoted)
        {
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONLazy;
            bool bNull = b is null || b is JSONLazy;
            return (aNull && bNull) || ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "null";
        }

        internal static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    public class JSONClass : JSONNode
    {
        internal List<string> keys = new List<string>();
        internal List<JSONNode> nodes = new List<JSONNode>();

        public override JSONNode this[string key]
        {
            get { int i = keys.IndexOf(key); return i >= 0 ? nodes[i] : base[key]; }
            set
            {
                int i = keys.IndexOf(key);
                if (i >= 0) nodes[i] = value;
                else Add(key, value);
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < nodes.Count ? nodes[index] : base[index]; }
        }

        public override int Count { get { return nodes.Count; } }

        internal void Add(string key, JSONNode node)
        {
            keys.Add(key);
            nodes.Add(node);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < nodes.Count; i++)
            {
                sb.Append(i > 0 ? "," : "").Append(Quote(keys[i])).Append(':').Append(nodes[i].ToString());
            }
            return sb.Append('}').ToString();
        }
    }

    internal class JSONArray : JSONClass
    {
        public override string ToString()
        {
            return "[" + string.Join(",", nodes) + "]";
        }
    }

    // A string (quoted) or a number, true, false or null (written as they are).
    internal class JSONData : JSONNode
    {
        private string data;
        private bool quoted;

        public JSONData(string data, bool quoted)
        {
            Set(data, quoted);
        }

        public override string Value { get { return data; } }

        protected override void Set(string value, bool quoted)
        {
            data = value;
            this.quoted = quoted;
        }

        public override string ToString()
        {
            return quoted ? Quote(data) : data;
        }
    }

    // What reading a missing key returns: on the first write it puts itself into its parent.
    internal class JSONLazy : JSONNode
    {
        private JSONNode parent;
        private string key;
        private JSONClass created;

        public JSONLazy(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        public override JSONNode this[string childKey]
        {
            get { return base[childKey]; }
            set
            {
                if (created is null)
                {
                    created = new JSONClass();
                    parent[key] = created;
                }
                created[childKey] = value;
            }
        }

        protected override void Set(string value, bool quoted)
        {
            parent[key] = new JSONData(value, quoted);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int i = 0;
            JSONNode node = Read(text, ref i);
            SkipSpace(text, ref i);
            if (i < text.Length) throw Error(text, i);
            return node;
        }

        private static JSONNode Read(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw Error(s, i);
            char c = s[i];
            if (c == '{' || c == '[')
            {
                char end = c == '{' ? '}' : ']';
                JSONClass container = c == '{' ? new JSONClass() : new JSONArray();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == end)
                {
                    i++;
                    return container;
                }
                while (true)
                {
                    string key = null;
                    if (c == '{')
                    {
                        SkipSpace(s, ref i);
                        key = ReadString(s, ref i);
                        SkipSpace(s, ref i);
                        if (i >= s.Length || s[i++] != ':') throw Error(s, i - 1);
                    }
                    container.Add(key, Read(s, ref i));
                    SkipSpace(s, ref i);
                    if (i >= s.Length) throw Error(s, i);
                    char next = s[i++];
                    if (next == end) return container;
                    if (next != ',') throw Error(s, i - 1);
                }
            }
            if (c == '"') return new JSONData(ReadString(s, ref i), true);

            int start = i;
            while (i < s.Length && ",:{}[]\" \t\r\n".IndexOf(s[i]) < 0) i++;
            string literal = s.Substring(start, i - start);
            double number;
            // A bare word other than true, false, null or a number throws a FormatException here,
            // while SimpleJSON's parser keeps such an unquoted token as a plain value.
            if (literal != "true" && literal != "false" && literal != "null"
                && !double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw Error(s, start);
            }
            return new JSONData(literal, false);
        }

        private static string ReadString(string s, ref int i)
        {
            if (i >= s.Length || s[i] != '"') throw Error(s, i);
            StringBuilder sb = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"')
                {
                    i++;
                    return sb.ToString();
                }
                if (c != '\\' || ++i >= s.Length)
                {
                    sb.Append(c);
                    continue;
                }
                switch (s[i])
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        i += 4;
                        break;
                    default: sb.Append(s[i]); break;
                }
            }
            throw Error(s, i);
        }

        private static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        private static FormatException Error(string s, int i)
        {
            return new FormatException("JSON: unexpected " + (i < s.Length ? "'" + s[i] + "'" : "end") + " at " + i);
        }
    }
}
