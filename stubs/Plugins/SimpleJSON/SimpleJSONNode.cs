// Stands in for the SimpleJSON plug-in: JSON.Parse and a read-only JSONNode over System.Text.Json.
// A missing key (or JSON null) gives a node that equals null, reads as a null string and as 0.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            try { return new JSONNode(JsonSerializer.Deserialize<JsonElement>(text)); }
            catch (JsonException) { return new JSONNode(default); }
        }
    }

    public class JSONNode
    {
        readonly JsonElement e;
        internal JSONNode(JsonElement e) { this.e = e; }

        bool IsNull => e.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null;

        /// <summary>
        /// This indexer is read-only, unlike SimpleJSON's, whose indexers also have setters that
        /// add or replace entries, so code here can only read parsed JSON.
        /// </summary>
        public JSONNode this[string key] =>
            new JSONNode(e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) ? v : default);

        public JSONNode this[int index] => new JSONNode(
            index < 0 || index >= Count ? default
            : e.ValueKind == JsonValueKind.Array ? e[index] : e.EnumerateObject().ElementAt(index).Value);

        public int Count => e.ValueKind switch
        {
            JsonValueKind.Array => e.GetArrayLength(),
            JsonValueKind.Object => e.EnumerateObject().Count(),
            _ => 0
        };

        public string Value => e.ValueKind switch
        {
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Object or JsonValueKind.Array => "",
            _ => IsNull ? null : e.GetRawText()
        };

        public float AsFloat => (float)AsDouble;
        public int AsInt => (int)AsDouble;
        double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;

        public static implicit operator string(JSONNode n) => n?.Value;
        public static implicit operator int(JSONNode n) => n is null ? 0 : n.AsInt;

        public static bool operator ==(JSONNode a, object b)
        {
            if (a is null || a.IsNull)
                return b is null || b is JSONNode { IsNull: true };
            if (b is JSONNode n)
                return !n.IsNull && a.e.GetRawText() == n.e.GetRawText();
            return b != null && a.Value == System.Convert.ToString(b, CultureInfo.InvariantCulture);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object o) => this == o;
        public override int GetHashCode() => e.ValueKind.GetHashCode();

        public override string ToString() => IsNull ? (e.ValueKind == JsonValueKind.Null ? "null" : "") : e.GetRawText();
    }
}
