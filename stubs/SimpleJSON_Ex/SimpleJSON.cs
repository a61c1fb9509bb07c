// Stand-in for the SimpleJSON library: a JSON tree whose parsing and writing are handed to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON_Ex
{
    public class JSONNode
    {
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key); } set { } }
        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual IEnumerable<string> Keys { get { return Enumerable.Empty<string>(); } }
        public virtual int Count { get { return 0; } }
        public virtual void Add(JSONNode item) { }
        public virtual string Value { get { return ""; } set { } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public int AsInt
        {
            // Text such as 2.7 gives 2 here through AsFloat; SimpleJSON's AsInt gives 0 for text
            // that is not a whole number.
            get { int v; return int.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : (int)AsFloat; }
            set { Set(new JSONData(value)); }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; }
            set { Set(new JSONData(value)); }
        }

        public bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) && v; }
            set { Set(new JSONData(value)); }
        }

        // Where a value typed setter puts its new value: a value node takes it, a lazy node adds it to its parent.
        protected virtual void Set(JSONNode value) { Value = value.Value; }

        internal virtual JToken ToToken() { return JValue.CreateNull(); }

        public override string ToString() { return ToToken().ToString(Formatting.None); }

        /// <summary>
        /// Text that Newtonsoft.Json rejects gives null in this stub, whereas SimpleJSON reads
        /// loose text such as unquoted words and throws a plain Exception only on some errors, such
        /// as unbalanced quotes.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            try
            {
                JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
                JToken token = JToken.ReadFrom(reader);
                return token is JContainer ? FromToken(token) : null;
            }
            catch (JsonException) { return null; }
        }

        private static JSONNode FromToken(JToken token)
        {
            if (token is JObject obj)
            {
                JSONClass c = new JSONClass();
                foreach (JProperty p in obj.Properties()) c[p.Name] = FromToken(p.Value);
                return c;
            }
            if (token is JArray arr)
            {
                JSONArray a = new JSONArray();
                foreach (JToken t in arr) a.Add(FromToken(t));
                return a;
            }
            return new JSONData(((JValue)token).Value);
        }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        // A missing key reads as a node that equals null.
        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null) return a is null || a is JSONLazyCreator;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class JSONClass : JSONNode
    {
        private Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { JSONNode n; return dict.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key); }
            set { dict[key] = value ?? new JSONData(null); }
        }

        public override IEnumerable<string> Keys { get { return dict.Keys; } }
        public override int Count { get { return dict.Count; } }

        internal override JToken ToToken()
        {
            return new JObject(dict.Select(kv => new JProperty(kv.Key, kv.Value.ToToken())));
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null); }
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }

        public override int Count { get { return list.Count; } }
        public override void Add(JSONNode item) { list.Add(item ?? new JSONData(null)); }

        internal override JToken ToToken() { return new JArray(list.Select(n => n.ToToken())); }
    }

    public class JSONData : JSONNode
    {
        private object data;

        public JSONData(object data) { this.data = data; }

        public override string Value
        {
            get { return data is bool b ? (b ? "true" : "false") : System.Convert.ToString(data, CultureInfo.InvariantCulture); }
            set { data = value; }
        }

        protected override void Set(JSONNode value) { data = ((JSONData)value).data; }

        /// <summary>
        /// Numbers and booleans are written bare in this stub; SimpleJSON's JSONData holds text and
        /// writes every value in quotes.
        /// </summary>
        internal override JToken ToToken() { return new JValue(data); }
    }

    // Stands for a missing key or index; becomes real in its parent when something is assigned to it.
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode parent;
        private string key;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        protected override void Set(JSONNode value)
        {
            if (key == null) parent.Add(value);
            else parent[key] = value;
        }

        public override JSONNode this[string k]
        {
            get { return new JSONLazyCreator(this, k); }
            set { JSONClass c = new JSONClass(); c[k] = value; Set(c); }
        }

        public override void Add(JSONNode item)
        {
            JSONArray a = new JSONArray();
            a.Add(item);
            Set(a);
        }

        public override string Value { get { return ""; } set { Set(new JSONData(value)); } }

        public override JSONArray AsArray { get { JSONArray a = new JSONArray(); Set(a); return a; } }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }
}
