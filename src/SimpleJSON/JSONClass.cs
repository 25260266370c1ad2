using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object: members keep the order they were first added in.
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable
    {
        /// <summary>
        /// When set, members whose value equals null are left out of ToString and ToString(prefix);
        /// otherwise they are written as null.
        /// </summary>
        public static bool preventSerializingNullValues = false;

        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
        private List<string> m_Keys = new List<string>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        /// <summary>
        /// By position in member order. An index out of range reads as a missing node and a set
        /// adds the value under the empty key.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                    return new JSONLazyCreator(this);
                return m_Dict[m_Keys[aIndex]];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                    Add(value);
                else
                    m_Dict[m_Keys[aIndex]] = value;
            }
        }

        public override int Count
        {
            get { return m_Keys.Count; }
        }

        /// <summary>
        /// A key already present keeps its place and takes the new value.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (!m_Dict.ContainsKey(aKey))
                m_Keys.Add(aKey);
            m_Dict[aKey] = aItem;
        }

        /// <summary>
        /// Yields KeyValuePair&lt;string, JSONNode&gt; in member order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (string key in m_Keys)
                yield return new KeyValuePair<string, JSONNode>(key, m_Dict[key]);
        }

        public override string ToString()
        {
            string tmp = "{ ";
            foreach (string key in m_Keys)
            {
                JSONNode N = m_Dict[key];
                if (N == null && preventSerializingNullValues)
                    continue;
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += "\"" + Escape(key) + "\":" + (N == null ? "null" : N.ToString());
            }
            tmp += " }";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "{ ";
            foreach (string key in m_Keys)
            {
                JSONNode N = m_Dict[key];
                if (N == null && preventSerializingNullValues)
                    continue;
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += "\"" + Escape(key) + "\" : " + (N == null ? "null" : N.ToString(aPrefix + "   "));
            }
            tmp += "\n" + aPrefix + "}";
            return tmp;
        }

        /// <summary>
        /// A tag byte, a 32-bit member count, then each key followed by its value.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Keys.Count);
            foreach (string key in m_Keys)
            {
                aWriter.Write(key);
                m_Dict[key].Serialize(aWriter);
            }
        }
    }
    // End of JSONClass
}
