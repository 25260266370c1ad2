/*
 * Holds JSON arrays and scalar values as JSONNode subclasses, and hands string parsing to
 * JSONNode.Parse. JSONArray keeps its children in a list and writes them out in one of three
 * forms: compact text, text indented by a prefix, or a binary stream of a tag, a count and each
 * child in turn. JSONData stores every scalar as text. When it writes binary, it picks the first
 * of int, float, double and bool whose setter reproduces that exact text, and falls back to the
 * raw string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        /// <summary>
        /// Children stay in insertion order, and indexing, enumeration, text output and Serialize
        /// all follow that order.
        /// </summary>
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // An out-of-range read, negative indexes included, does not throw; it returns a
                // new JSONLazyCreator built around this array instead of an element.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // An out-of-range index appends instead of throwing, so writing index 5 of a
                // two-element array puts the value at index 2.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        public override JSONNode this[string aKey]
        {
            // Arrays have no keys: a string read returns a JSONLazyCreator, and a string write
            // appends the value and ignores the key.
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// The key is dropped and the item is appended like any other element.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            // An out-of-range index returns null rather than throwing.
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            // Removes only the first matching entry, and returns the argument even if it was not
            // in the list.
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The text grows past the opening "[ " only after an element is written, so the
                // comma goes before every element but the first; children rendered as A and B give
                // "[ A, B ]".
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // Length is still 2 before the first element, so the threshold of 3 skips the
                // comma only there. Each element then starts on a new line, indented three spaces
                // past aPrefix, and nested children get that deeper prefix.
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "]";
            return tmp;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // The binary layout is the array tag byte, the child count as a four-byte int, then
            // each child's own encoding; a reader needs the count before the children.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
    // End of JSONArray

    public class JSONData : JSONNode
    {
        /// <summary>
        /// Every scalar, numeric or boolean, is held as this string; the typed constructors store
        /// through the As* setters instead of assigning it directly.
        /// </summary>
        private string m_Data;

        public JSONData(string aData)
        {
            m_Data = aData;
        }
        public JSONData(float aData)
        {
            AsFloat = aData;
        }
        public JSONData(double aData)
        {
            AsDouble = aData;
        }
        public JSONData(bool aData)
        {
            AsBool = aData;
        }
        public JSONData(int aData)
        {
            AsInt = aData;
        }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public override string ToString()
        {
            // Every scalar is written quoted and escaped, numbers and booleans included, because
            // only text is kept.
            return "\"" + Escape(m_Data) + "\"";
        }
        public override string ToString(string aPrefix)
        {
            return "\"" + Escape(m_Data) + "\"";
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // A scratch node round-trips the value: each As* result is written into tmp through
            // the matching setter, and a typed tag is chosen only when tmp's text then equals this
            // node's text exactly.
            var tmp = new JSONData("");


            tmp.AsInt = AsInt;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write(AsInt);
                return;
            }
            // Float is tried only after int fails, so text that survives the int round trip always
            // gets the int tag.
            tmp.AsFloat = AsFloat;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.FloatValue);
                aWriter.Write(AsFloat);
                return;
            }
            tmp.AsDouble = AsDouble;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(AsDouble);
                return;
            }

            // Bool is the last typed tag tried; text that matches none of them is written as a
            // plain string under the Value tag.
            tmp.AsBool = AsBool;
            if (tmp.m_Data == this.m_Data)
            {
                aWriter.Write((byte)JSONBinaryTag.BoolValue);
                aWriter.Write(AsBool);
                return;
            }
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
    // End of JSONData

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
} // END NAMESPACE
