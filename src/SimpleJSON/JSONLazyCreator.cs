namespace SimpleJSON
{
    /// <summary>
    /// Stands for a missing key or index: reads as empty and equals null. Assigning to it adds a
    /// node to its parent under its key (or appends when it has none), creating missing parents
    /// along a chain of lookups.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }
        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            if (m_Key == null)
                m_Node.Add(aVal);
            else
                m_Node.Add(m_Key, aVal);
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                var tmp = new JSONArray();
                tmp.Add(value);
                Set(tmp);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                var tmp = new JSONClass();
                tmp.Add(aKey, value);
                Set(tmp);
            }
        }

        public override void Add(JSONNode aItem)
        {
            var tmp = new JSONArray();
            tmp.Add(aItem);
            Set(tmp);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            var tmp = new JSONClass();
            tmp.Add(aKey, aItem);
            Set(tmp);
        }

        /// <summary>
        /// Reads "", so AsInt/AsFloat/AsDouble read 0 and AsBool false; setting any of them adds a
        /// JSONData.
        /// </summary>
        public override string Value
        {
            get { return ""; }
            set { Set(new JSONData(value)); }
        }

        public override string ToString()
        {
            return "null";
        }
    }
    // End of JSONLazyCreator
}
