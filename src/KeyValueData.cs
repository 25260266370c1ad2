/*
 * Converts arrays of key/value string pairs to and from SimpleJSON objects and JSON text, with
 * each key becoming an object field.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public class KeyValueData {
    public string key;
    public string value;

    public static JSONNode ToJSONNode( KeyValueData[] arr ) {
        JSONClass jsonNode = new JSONClass();
        for( int i = 0; i != arr.Length; i++) {
            // A repeated key overwrites the earlier field, so the object can hold fewer entries
            // than the array.
            jsonNode[arr[i].key] = arr[i].value;
        }
        return jsonNode;
    }

    public static KeyValueData[] FromJSONNode( JSONNode node ) {
        int count = node.Count;
        KeyValueData[] data = new KeyValueData[count];

        // The array is sized from the node's Count and filled in the object's iteration order.
        JSONClass jsonNode = node as JSONClass;

        int i = 0;
        foreach( KeyValuePair<string, JSONNode> nodeData in jsonNode ) {
            KeyValueData item = new KeyValueData();
            item.key = nodeData.Key;
            item.value = nodeData.Value;
            data[i++] = item;
        }
        return data;
    }

    public static string ToJSON( KeyValueData[] arr ) {
        return KeyValueData.ToJSONNode( arr ).ToString();
    }

    public static KeyValueData[] FromJSON( string data ) {
        JSONNode json = JSON.Parse(data);
        if( json != null ) {
            return KeyValueData.FromJSONNode(json);
        }
        // Returns null when the text does not parse to a node.
        return null;
    }
}
