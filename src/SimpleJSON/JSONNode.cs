/*
 * Holds the base node of a JSON tree and a recursive-descent reader that builds such trees from
 * text. Parse hands the text to ParseValue, which looks at the first non-space character and
 * passes control to ParseClass, ParseArray or ParseString, or else reads a bare token. All of
 * these helpers share the one string and a cursor passed by ref, and every failure returns a null
 * reference back up the chain. The base class answers every query as an empty leaf: indexers yield
 * fresh JSONLazyCreator nodes, Value is empty and Count is zero, so subclasses override what they
 * actually hold. The As* properties convert Value with the invariant culture, and == treats
 * missing nodes and JSON null as null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
    /// <summary>
    /// The first byte of each node in the binary form.
    /// </summary>
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }

    public abstract class JSONNode
    {
        /// <summary>
        /// Follows the JSON number grammar: an optional minus, no leading zeros, then an optional
        /// fraction and exponent. For example "-0.5e+3" matches, while "01", "1." and "+1" do not.
        /// </summary>
        private static readonly Regex s_Number = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        public virtual void Add(string aKey, JSONNode aItem) { }
        /// <summary>
        /// Passes the item to the keyed overload with an empty key; on a node that does not
        /// override that overload, the item is dropped.
        /// </summary>
        public virtual void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        /// <summary>
        /// Nodes without children read every key and index as a missing node.
        /// </summary>
        public virtual JSONNode this[int aIndex]
        {
            // Every read builds a new object, so two reads of the same missing index are different
            // references; they are not equal to each other, though each of them == null.
            get { return new JSONLazyCreator(this); }
            set { }
        }
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// Nothing is removed in the base class: the index form returns null and the node form
        /// returns its argument.
        /// </summary>
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        /// <summary>
        /// The prefix is ignored here and the plain ToString is used.
        /// </summary>
        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual void Serialize(System.IO.BinaryWriter aWriter) { }

        // Text that is not a number reads as 0, and text other than true/false (any case) as false.
        public int AsInt
        {
            get
            {
                int v;
                // NumberStyles.Integer allows a sign and surrounding whitespace but no decimal
                // point or exponent, so "3.5", "1e3" and values beyond int range all read as 0. A
                // null Value (JSON null) also gives 0.
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public float AsFloat
        {
            get
            {
                float v;
                // The invariant culture makes "." the decimal separator whatever the machine
                // locale. Exponents are accepted, so "1e3" reads as 1000.
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public bool AsBool
        {
            get
            {
                bool v;
                // A null Value, as held by JSON null, gives false.
                return bool.TryParse(Value, out v) && v;
            }
            // Lowercase output matches the only spellings that ParseValue accepts as booleans.
            set { Value = value ? "true" : "false"; }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }
        public static implicit operator string(JSONNode d)
        {
            // For a node that does not override Value, this is the empty string.
            return (d == null) ? null : d.Value;
        }

        /// <summary>
        /// A missing node (JSONLazyCreator) and a value that is null (JSON null) equal null; any
        /// other comparison is by reference.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            // ReferenceEquals is used on purpose, because writing a == b or b == null here would
            // call this operator again and recurse without end.
            if (ReferenceEquals(a, b))
                return true;
            // The null rule is checked on whichever side holds the null reference. A non-node b
            // becomes null through "as", and IsNull of null is false, so the result is false.
            return (ReferenceEquals(b, null) && IsNull(a)) || (ReferenceEquals(a, null) && IsNull(b as JSONNode));
        }
        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }
        public override bool Equals(object obj)
        {
            // Because Equals goes through ==, a missing node's Equals(null) is true.
            return this == obj;
        }
        public override int GetHashCode()
        {
            // The hash is per object, which is consistent with == because two distinct nodes are
            // equal only when one of them is compared with a null reference.
            return base.GetHashCode();
        }

        private static bool IsNull(JSONNode aNode)
        {
            return aNode is JSONLazyCreator || (aNode is JSONData && aNode.Value == null);
        }

        public static string Escape(string aText)
        {
            // A null text gives an empty string, not the word null.
            if (aText == null)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads standard JSON. Numbers, true and false keep their text as JSONData values; null
        /// becomes a JSONData whose Value is null. Malformed text (or nothing but whitespace)
        /// returns null.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            JSONNode node = ParseValue(aJSON, ref i);
            SkipSpace(aJSON, ref i);
            // ReferenceEquals is required here: the overloaded == would also reject a successfully
            // parsed JSON null. Any text left after the first value fails the whole parse, e.g.
            // "[1] x".
            if (ReferenceEquals(node, null) || i != aJSON.Length)
                return null;
            return node;
        }

        // Each Parse* returns null (by reference) on malformed text, leaving i anywhere.
        private static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            // Text that is empty or all whitespace ends here.
            if (i >= s.Length)
                return null;
            switch (s[i])
            {
                case '{': return ParseClass(s, ref i);
                case '[': return ParseArray(s, ref i);
                case '"':
                    string str = ParseString(s, ref i);
                    return str == null ? null : new JSONData(str);
            }
            // Gathers letters, digits and the signs a number may contain, then checks the token as
            // a whole. If nothing is gathered (say at "," or "]"), the empty token matches nothing
            // and gives null, which is how "[1,]" fails.
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.'))
                i++;
            string token = s.Substring(start, i - start);
            if (token == "null")
                return new JSONData((string)null);
            // Numbers keep their source text, so "1e400" passes the grammar check and is stored as
            // written; only the As* getters interpret it later.
            if (token == "true" || token == "false" || s_Number.IsMatch(token))
                return new JSONData(token);
            return null;
        }

        private static JSONNode ParseClass(string s, ref int i)
        {
            JSONClass obj = new JSONClass();
            // Steps past the "{" that ParseValue has already seen.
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
                // Keys must be quoted strings. A trailing comma, as in {"a":1,}, arrives here at
                // "}" and fails.
                if (i >= s.Length || s[i] != '"')
                    return null;
                string key = ParseString(s, ref i);
                SkipSpace(s, ref i);
                if (key == null || i >= s.Length || s[i] != ':')
                    return null;
                i++;
                JSONNode item = ParseValue(s, ref i);
                if (ReferenceEquals(item, null))
                    return null;
                // Entries are added in source order; what happens with a repeated key is up to the
                // node's Add.
                obj.Add(key, item);
                SkipSpace(s, ref i);
                if (i >= s.Length)
                    return null;
                // After each member only "," (continue) or "}" (done) may follow; anything else,
                // or the end of the text, fails.
                char c = s[i++];
                if (c == '}')
                    return obj;
                if (c != ',')
                    return null;
            }
        }

        private static JSONNode ParseArray(string s, ref int i)
        {
            JSONArray arr = new JSONArray();
            // Steps past "[". Each item's leading whitespace is skipped inside ParseValue.
            i++;
            SkipSpace(s, ref i);
            if (i < s.Length && s[i] == ']')
            {
                i++;
                return arr;
            }
            while (true)
            {
                JSONNode item = ParseValue(s, ref i);
                if (ReferenceEquals(item, null))
                    return null;
                arr.Add(item);
                SkipSpace(s, ref i);
                if (i >= s.Length)
                    return null;
                char c = s[i++];
                if (c == ']')
                    return arr;
                if (c != ',')
                    return null;
            }
        }

        /// <summary>
        /// Reads a quoted string starting at its opening quote; null when unterminated or when an
        /// escape is unknown.
        /// </summary>
        private static string ParseString(string s, ref int i)
        {
            StringBuilder sb = new StringBuilder();
            // Steps past the opening quote; raw characters, control characters included, are
            // copied without checks.
            i++;
            while (i < s.Length)
            {
                char c = s[i++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (i >= s.Length)
                    return null;
                c = s[i++];
                switch (c)
                {
                    case '"':
                    case '\\':
                    case '/': sb.Append(c); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            return null;
                        sb.Append((char)code);
                        i += 4;
                        break;
                    default: return null;
                }
            }
            // The text ended before a closing quote.
            return null;
        }

        private static void SkipSpace(string s, ref int i)
        {
            // char.IsWhiteSpace accepts more than JSON's space, tab, CR and LF; a non-breaking
            // space, for example, is skipped too.
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }
    // End of JSONNode
}
