// Stand-in for SimpleJSON: a JSON tree (JSONNode with JSONClass objects, JSONArray lists and JSONData values) and its parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual JSONNode this[int index] { get { return null; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return string.Empty; } set { } }
        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public virtual void Add(string key, JSONNode item) { }

        public void Add(JSONNode item)
        {
            Add(null, item);
        }

        public int AsInt
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0; }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
        }

        public double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
        }

        public bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value) && Value != "0"; }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }
        public JSONClass AsObject { get { return this as JSONClass; } }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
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
            return sb.Append('"').ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos != aJSON.Length)
            {
                throw new FormatException("JSON: unexpected '" + aJSON[pos] + "' at " + pos);
            }
            return node;
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c)
            {
                throw new FormatException("JSON: expected '" + c + "' at " + pos);
            }
            pos++;
        }

        static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
            {
                throw new FormatException("JSON: unexpected end");
            }
            char c = s[pos];
            if (c == '{')
            {
                pos++;
                JSONClass obj = new JSONClass();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                pos++;
                JSONArray arr = new JSONArray();
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    arr.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, ']');
                    return arr;
                }
            }
            if (c == '"')
            {
                return new JSONData(ParseString(s, ref pos));
            }
            int start = pos;
            while (pos < s.Length && ",]} \t\r\n".IndexOf(s[pos]) < 0)
            {
                pos++;
            }
            string word = s.Substring(start, pos - start);
            if (word == "true" || word == "false")
            {
                return new JSONData(word == "true");
            }
            if (word == "null")
            {
                return new JSONData(null);
            }
            double d;
            if (!double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new FormatException("JSON: bad value '" + word + "' at " + start);
            }
            return new JSONData(d);
        }

        static string ParseString(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '"')
            {
                throw new FormatException("JSON: expected string at " + pos);
            }
            pos++;
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            if (pos >= s.Length)
            {
                throw new FormatException("JSON: unterminated string");
            }
            pos++;
            return sb.ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : null; }
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    list[index] = value;
                }
                else
                {
                    list.Add(value);
                }
            }
        }

        public override int Count { get { return list.Count; } }
        public override IEnumerable<JSONNode> Children { get { return list; } }

        public override void Add(string key, JSONNode item)
        {
            list.Add(item);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                sb.Append(list[i] == null ? "null" : list[i].ToString());
            }
            return sb.Append(']').ToString();
        }
    }

    public class JSONClass : JSONNode
    {
        Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return dict.TryGetValue(key, out n) ? n : null; }
            set { dict[key] = value; }
        }

        public override int Count { get { return dict.Count; } }
        public override IEnumerable<JSONNode> Children { get { return dict.Values; } }
        public IEnumerable<string> Keys { get { return dict.Keys; } }

        public override void Add(string key, JSONNode item)
        {
            dict[key ?? Guid.NewGuid().ToString()] = item;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                sb.Append(Quote(kv.Key)).Append(':').Append(kv.Value == null ? "null" : kv.Value.ToString());
            }
            return sb.Append('}').ToString();
        }
    }

    public class JSONData : JSONNode
    {
        string data;
        // 's' string, 'n' number, 'b' bool, 'z' null: decides how ToString writes it.
        char kind;

        public JSONData(string aData)
        {
            data = aData;
            kind = aData == null ? 'z' : 's';
        }

        public JSONData(double aData)
        {
            data = aData.ToString("R", CultureInfo.InvariantCulture);
            kind = 'n';
        }

        public JSONData(float aData) : this((double)aData) { }

        public JSONData(int aData) : this((double)aData) { }

        public JSONData(bool aData)
        {
            data = aData ? "true" : "false";
            kind = 'b';
        }

        public override string Value
        {
            get { return data ?? string.Empty; }
            set { data = value; kind = 's'; }
        }

        public override string ToString()
        {
            switch (kind)
            {
                case 'z': return "null";
                case 's': return Quote(data);
                default: return data;
            }
        }
    }
}
