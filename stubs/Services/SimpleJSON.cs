// Replacement for the SimpleJSON library: the members the game calls, with the parsing handed on
// to System.Text.Json. A missing key or index gives a node that compares equal to null.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
				return new JSONNode(doc.RootElement.Clone());
		}
	}

	public class JSONNode
	{
		readonly JsonElement? element;
		internal JSONNode(JsonElement? element) { this.element = element; }
		static readonly JSONNode missing = new JSONNode(null);

		/// <summary>
		/// This indexer can only be read, whereas in SimpleJSON assigning a value through a missing
		/// key adds that key to the object.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				return element is JsonElement e && e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out JsonElement v) ? new JSONNode(v) : missing;
			}
		}
		public JSONNode this[int index]
		{
			get
			{
				if (element is JsonElement e && e.ValueKind == JsonValueKind.Array && index >= 0 && index < e.GetArrayLength()) return new JSONNode(e[index]);
				if (element is JsonElement o && o.ValueKind == JsonValueKind.Object)
				{
					int i = 0;
					foreach (JsonProperty p in o.EnumerateObject()) if (i++ == index) return new JSONNode(p.Value);
				}
				return missing;
			}
		}
		public string Value
		{
			get
			{
				if (!(element is JsonElement e) || e.ValueKind == JsonValueKind.Null) return "";
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
		}
		public int AsInt { get { int.TryParse(Value, out int v); return v; } }
		public int Count
		{
			get
			{
				if (!(element is JsonElement e)) return 0;
				if (e.ValueKind == JsonValueKind.Array) return e.GetArrayLength();
				int n = 0;
				if (e.ValueKind == JsonValueKind.Object) foreach (JsonProperty p in e.EnumerateObject()) n++;
				return n;
			}
		}
		public override string ToString() { return element is JsonElement e ? e.GetRawText() : ""; }
		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.element == null;
			if (b == null) return aNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}
}
