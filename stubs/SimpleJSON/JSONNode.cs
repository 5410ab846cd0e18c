// Stand-in for the SimpleJSON library: a read-only JSON tree; parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. A key or index that is not there reads as an empty node: Value "", AsInt 0,
    /// AsArray empty, ToString "". A JSON null reads as Value "null".
    /// </summary>
    public class JSONNode
    {
        protected string m_strValue = "";
        protected string m_strRaw = "";

        public virtual JSONNode this[string aKey] { get { return new JSONNode(); } }
        public virtual JSONNode this[int aIndex] { get { return new JSONNode(); } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return m_strValue; } }

        public int AsInt { get { int n; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0; } }
        public float AsFloat { get { float f; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f; } }
        public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; } }
        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }
        public JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }

        public override string ToString() { return m_strRaw; }

        /// <summary>
        /// A key that is not there gives "" here, because the empty node is not equal to null; in
        /// SimpleJSON the placeholder for a missing key compares equal to null, so the same read
        /// gives null.
        /// </summary>
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return From(doc.RootElement);
            }
        }

        static JSONNode From(JsonElement e)
        {
            JSONNode node;
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.m_dic[p.Name] = From(p.Value);
                    node = obj;
                    break;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.m_list.Add(From(item));
                    node = arr;
                    break;
                case JsonValueKind.String:
                    node = new JSONNode();
                    node.m_strValue = e.GetString();
                    break;
                default:
                    node = new JSONNode();
                    node.m_strValue = e.GetRawText();
                    break;
            }
            node.m_strRaw = e.GetRawText();
            return node;
        }
    }

    public class JSONArray : JSONNode
    {
        internal List<JSONNode> m_list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_list.Count ? m_list[aIndex] : new JSONNode(); }
        }
        public override int Count { get { return m_list.Count; } }

        public JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_list.Count) return null;
            JSONNode node = m_list[aIndex];
            m_list.RemoveAt(aIndex);
            return node;
        }
    }

    public class JSONClass : JSONNode
    {
        internal Dictionary<string, JSONNode> m_dic = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            // A missing key gives a fresh empty node, which == null reports as not null in this
            // stub; in SimpleJSON the placeholder node it returns compares equal to null.
            get { JSONNode node; return m_dic.TryGetValue(aKey, out node) ? node : new JSONNode(); }
        }
        public override int Count { get { return m_dic.Count; } }
    }
}
