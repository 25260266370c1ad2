/*
 * Checks the SimpleJSON node tree end to end: parsing every literal and escape form, reading typed
 * values, and writing compact and indented text that parses back to the same compact text. It also
 * covers lazy creation through missing keys and a binary round trip that a local reader decodes.
 * Further tests show that malformed text yields null from JSON.Parse and the game's FromJSON
 * helpers, how JSON null is read and optionally left out of output, and that ItemData,
 * KeyValueData and UserProfile survive a write and a read.
 */
using System.IO;
using System.Linq;
using SimpleJSON;
using Xunit;

namespace Tests {
    public class SimpleJsonTests {
        const string Doc = "{ \"name\": \"Go\\\"at\\\\ \\/\\b\\f\\n\\r\\t\\u00e9\\uD83D\\uDE00\", \"level\": 42, \"speed\": -1.5e2, \"ratio\": 0.25,"
            + " \"alive\": true, \"dead\": false, \"items\": [ 1, \"two\", { \"deep\": [ [], {} ] } ], \"empty\": {} }";

        // Parse, read, write and re-parse, lazy creation, binary form.
        [Fact]
        public void ParsesWritesCreatesLazilyAndSerializes() {
            JSONNode root = JSON.Parse(Doc);
            Assert.Equal("Go\"at\\ /\b\f\n\r\t\u00e9\U0001F600", root["name"].Value);
            Assert.Equal(42, root["level"].AsInt);
            // Numbers keep their source text as Value, and only the As accessors convert, so
            // -1.5e2 reads as -150.
            Assert.Equal("-1.5e2", root["speed"].Value);
            Assert.Equal(-150f, root["speed"].AsFloat);
            Assert.Equal(0.25, root["ratio"].AsDouble);
            Assert.True(root["alive"].AsBool);
            Assert.False(root["dead"].AsBool);
            Assert.Equal(3, root["items"].Count);
            Assert.Equal("two", (string)root["items"][1]);
            Assert.Equal(2, root["items"][2]["deep"].Count);
            // Enumerating the JSONClass yields its pairs in the order the keys appeared in the
            // text.
            Assert.Equal(new[] { "name", "level", "speed", "ratio", "alive", "dead", "items", "empty" },
                ((JSONClass)root).Cast<System.Collections.Generic.KeyValuePair<string, JSONNode>>().Select(kv => kv.Key));

            string compact = root.ToString();
            // Re-parsing the compact output and writing it again must give identical text, and the
            // indented form must parse to the same tree.
            Assert.Equal(compact, JSON.Parse(compact).ToString());
            Assert.Equal(compact, JSON.Parse(root.ToString("  ")).ToString());

            // Missing keys and indexes read as empty, equal null and add nothing until assigned.
            Assert.True(root["missing"] == null);
            Assert.True(root["items"][9] == null);
            // Chaining through a missing key still yields a node whose string cast is null, rather
            // than throwing.
            Assert.Null((string)root["missing"]["more"]);
            Assert.Equal(0, root["missing"].AsInt);
            Assert.False(root["missing"].AsBool);
            // The reads above added nothing, so the root still has its original 8 keys.
            Assert.Equal(8, root.Count);
            // Assigning through the chain creates object "a", array "b" and its element, and
            // setting AsInt on a missing key creates "c", so Count goes from 8 to 10.
            root["a"]["b"][0] = "x";
            root["c"].AsInt = 7;
            // Assigning at index 9 of a 3-element array appends, so the value lands at index 3.
            root["items"][9] = "appended";
            Assert.Equal("x", root["a"]["b"][0].Value);
            Assert.Equal(7, root["c"].AsInt);
            Assert.Equal("appended", root["items"][3].Value);
            Assert.Equal(10, root.Count);

            var stream = new MemoryStream();
            root.Serialize(new BinaryWriter(stream));
            stream.Position = 0;
            JSONNode back = Read(new BinaryReader(stream));
            // The reader ends exactly at the stream's end, so every byte written was consumed.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(root.ToString(), back.ToString());
        }

        // Rebuilds a node from the layout the Serialize methods write.
        static JSONNode Read(BinaryReader r) {
            // Each node starts with a one-byte tag; arrays and objects follow it with an Int32
            // count and that many children, and objects write each key as a length-prefixed string
            // before its value.
            switch ((JSONBinaryTag)r.ReadByte()) {
                case JSONBinaryTag.Array:
                    var arr = new JSONArray();
                    for (int n = r.ReadInt32(); n > 0; n--) { arr.Add(Read(r)); }
                    return arr;
                case JSONBinaryTag.Class:
                    var obj = new JSONClass();
                    for (int n = r.ReadInt32(); n > 0; n--) { string key = r.ReadString(); obj.Add(key, Read(r)); }
                    return obj;
                case JSONBinaryTag.IntValue: return new JSONData(r.ReadInt32());
                case JSONBinaryTag.FloatValue: return new JSONData(r.ReadSingle());
                case JSONBinaryTag.DoubleValue: return new JSONData(r.ReadDouble());
                case JSONBinaryTag.BoolValue: return new JSONData(r.ReadBoolean());
                // Any other tag is read as a length-prefixed string value.
                default: return new JSONData(r.ReadString());
            }
        }

        /// <summary>
        /// Each input breaks the grammar in a different place: empty or blank text, an unclosed
        /// object, a missing colon, trailing commas, an unquoted key, bad or short escapes,
        /// truncated literals, a leading zero, a bare decimal point, or text after the value.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("   ")]
        [InlineData("{")]
        [InlineData("{ \"a\" 1 }")]
        [InlineData("{ \"a\": 1, }")]
        [InlineData("{ a: 1 }")]
        [InlineData("[1, ]")]
        [InlineData("[1 2]")]
        [InlineData("[1]]")]
        [InlineData("\"open")]
        [InlineData("\"bad \\x escape\"")]
        [InlineData("\"\\u12G4\"")]
        [InlineData("\"\\u12\"")]
        [InlineData("tru")]
        [InlineData("nul")]
        [InlineData("01")]
        [InlineData("1.")]
        [InlineData("{} extra")]
        public void MalformedTextParsesToNull(string text) {
            Assert.Null(JSON.Parse(text));
            Assert.Null(ItemData.FromJSON(text));
            Assert.Null(KeyValueData.FromJSON(text));
            // UserProfile.FromJSON gives back a default profile rather than null, so its text is
            // compared with that of a new one.
            Assert.Equal(new UserProfile().ToString(), UserProfile.FromJSON(text).ToString());
        }

        [Fact]
        public void JsonNullReadsAsNullAndIsLeftOutWhenAsked() {
            JSONNode parsed = JSON.Parse("{ \"a\": null, \"b\": [ null ] }");
            // JSON null reads like a missing key, yet the key still counts, so Count is 2.
            Assert.True(parsed["a"] == null);
            Assert.Null((string)parsed["a"]);
            Assert.Equal(2, parsed.Count);
            Assert.True(JSON.Parse("null") == null);

            var item = new ItemData { id = "g1", name = "Goat", price = 1.5f };
            // The flag is static and shared by every test, so it is restored in finally.
            bool saved = JSONClass.preventSerializingNullValues;
            try {
                JSONClass.preventSerializingNullValues = false;
                string withNulls = ItemData.ToJSON(item);
                // With the flag off, unset string fields are written as the null literal and read
                // back as null.
                Assert.Contains("\"sku\":null", withNulls);
                Assert.True(JSON.Parse(withNulls)["sku"] == null);
                Assert.Null(ItemData.FromJSON(withNulls).sku);

                JSONClass.preventSerializingNullValues = true;
                string without = ItemData.ToJSON(item);
                // With the flag on, null-valued fields are left out entirely, both for the new
                // item and for the earlier parsed tree holding "a": null.
                Assert.DoesNotContain("sku", without);
                Assert.DoesNotContain("null", without);
                Assert.DoesNotContain("\"a\"", parsed.ToString("") + parsed.ToString());
                // Only the 8 keys with non-null values remain.
                Assert.Equal(8, JSON.Parse(without).Count);
                Assert.Equal("Goat", ItemData.FromJSON(without).name);
            } finally {
                JSONClass.preventSerializingNullValues = saved;
            }
        }

        [Fact]
        public void GameDataRoundTrips() {
            var item = new ItemData {
                id = "goat_7", name = "Tall \"Goat\"", description = "line1\nline2 \u00fc", notGacha = true,
                notSelectable = false, notGrayscale = true, pillar = "p", skinPrefab = "skin", prefab = "prefab",
                tileset = "desert", price = 0.99f, sku = "com.sku.7", disabled = false, owned = true
            };
            ItemData itemBack = ItemData.FromJSON(ItemData.ToJSON(item));
            // Comparing the written text of both items checks every field at once.
            Assert.Equal(ItemData.ToJSON(item), ItemData.ToJSON(itemBack));
            Assert.True(itemBack.notGacha && itemBack.owned && !itemBack.disabled);
            Assert.Equal(0.99f, itemBack.price);

            var pairs = new[] {
                new KeyValueData { key = "b", value = "2" },
                new KeyValueData { key = "a", value = "tab\there" },
                new KeyValueData { key = "b", value = "3" }
            };
            KeyValueData[] pairsBack = KeyValueData.FromJSON(KeyValueData.ToJSON(pairs));
            // A repeated key keeps its first position but takes the last value, so b=3 comes
            // before a.
            Assert.Equal(new[] { "b=3", "a=tab\there" }, pairsBack.Select(p => p.key + "=" + p.value));

            var profile = new UserProfile {
                playerId = "p-1", facebookId = "123", email = "a@b.c", firstName = "J\u00f6rg", lastName = "O'Neil",
                gender = "x", link = "http://x/y?z=1", locale = "de_DE", name = "", timezone = -5,
                highScore = new SecureInt(321), coins = new SecureInt(4567)
            };
            // Profiles are compared by their ToString text, which covers non-ASCII names, a quote,
            // a query string, a negative timezone and SecureInt values.
            Assert.Equal(profile.ToString(), UserProfile.FromJSON(profile.ToJSON()).ToString());
        }
    }
}
