// Stand-in for the SimpleJSON library (JSON, JSONNode, JSONClass, JSONArray, JSONData); written from the game's callers.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>The node tree of the text, or null when the text is not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return FromElement(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				JSONClass obj = new JSONClass();
				foreach (JsonProperty p in e.EnumerateObject())
					obj[p.Name] = FromElement(p.Value);
				return obj;
			case JsonValueKind.Array:
				JSONArray arr = new JSONArray();
				foreach (JsonElement item in e.EnumerateArray())
					arr.Add(FromElement(item));
				return arr;
			case JsonValueKind.String:
				return new JSONData(e.GetString());
			case JsonValueKind.Null:
				return new JSONData((string)null);
			default:
				return new JSONData(e.GetRawText(), false);
			}
		}

		internal static string Quote(string s)
		{
			return "\"" + JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString() + "\"";
		}
	}

	/// <summary>
	/// A JSON value. Comparing with == null is true for a JSON null and for an absent key (a lazy node
	/// that reads as null, 0, 0f or false and joins its parent once assigned or added to).
	/// </summary>
	public abstract class JSONNode : IEnumerable
	{
		public virtual JSONNode this[string key]
		{
			get { return new JSONLazy(this, key); }
			set { }
		}

		public virtual JSONNode this[int index]
		{
			get { return new JSONLazy(null, null); }
		}

		public virtual string Value
		{
			get { return ToString(); }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual void Add(JSONNode item)
		{
		}

		internal virtual bool IsNull
		{
			get { return false; }
		}

		protected virtual IEnumerable<JSONNode> Children
		{
			get { return Enumerable.Empty<JSONNode>(); }
		}

		public IEnumerator GetEnumerator()
		{
			return Children.GetEnumerator();
		}

		public int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				// A number with a fraction, such as "2.7", gives 2 here by way of AsDouble,
				// whereas SimpleJSON's AsInt gives 0 whenever int.TryParse fails.
				return (int)AsDouble;
			}
		}

		public float AsFloat
		{
			get { return (float)AsDouble; }
		}

		double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
		}

		public bool AsBool
		{
			get
			{
				bool b;
				// Text that is neither a bool nor a non-zero number, such as "yes", gives false
				// here, whereas SimpleJSON's AsBool gives true for any non-empty text.
				return bool.TryParse(Value, out b) ? b : AsDouble != 0.0;
			}
		}

		/// <summary>This node as an array; an absent key or a JSON null gives an empty array, any other node null.</summary>
		public virtual JSONArray AsArray
		{
			get { return IsNull ? new JSONArray() : null; }
		}

		public virtual JSONClass AsObject
		{
			get { return null; }
		}

		public static implicit operator string(JSONNode node)
		{
			return node is null ? null : node.Value;
		}

		public static implicit operator JSONNode(string s)
		{
			return new JSONData(s);
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool aNull = a is null || a.IsNull;
			bool bNull = b is null || (b is JSONNode n && n.IsNull);
			if (aNull || bNull)
				return aNull && bNull;
			string s = b as string;
			return s != null && a.Value == s;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>A JSON object; keys keep the order they were added in.</summary>
	public class JSONClass : JSONNode
	{
		readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return items.TryGetValue(key, out node) ? node : new JSONLazy(this, key);
			}
			set { items[key] = value ?? new JSONData((string)null); }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		protected override IEnumerable<JSONNode> Children
		{
			get { return items.Values; }
		}

		public override JSONClass AsObject
		{
			get { return this; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONNode> kv in items)
			{
				if (sb.Length > 1)
					sb.Append(',');
				sb.Append(JSON.Quote(kv.Key)).Append(':').Append(kv.Value.ToString());
			}
			return sb.Append('}').ToString();
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazy(null, null); }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override void Add(JSONNode item)
		{
			items.Add(item ?? new JSONData((string)null));
		}

		protected override IEnumerable<JSONNode> Children
		{
			get { return items; }
		}

		public override JSONArray AsArray
		{
			get { return this; }
		}

		public override string ToString()
		{
			return "[" + string.Join(",", items.Select(i => i.ToString())) + "]";
		}
	}

	/// <summary>A string, number, bool or null; the value is kept as text.</summary>
	public class JSONData : JSONNode
	{
		readonly string value;
		readonly bool quoted;

		public JSONData(string s) : this(s, s != null)
		{
		}

		public JSONData(int i) : this(i.ToString(CultureInfo.InvariantCulture), false)
		{
		}

		public JSONData(float f) : this(f.ToString("R", CultureInfo.InvariantCulture), false)
		{
		}

		public JSONData(bool b) : this(b ? "true" : "false", false)
		{
		}

		internal JSONData(string text, bool quoted)
		{
			value = text;
			this.quoted = quoted;
		}

		public override string Value
		{
			get { return value; }
		}

		internal override bool IsNull
		{
			get { return value == null; }
		}

		public override string ToString()
		{
			return value == null ? "null" : quoted ? JSON.Quote(value) : value;
		}
	}

	/// <summary>What an absent key gives: reads as nothing, and joins its parent once assigned or added to.</summary>
	class JSONLazy : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;
		JSONNode real;

		public JSONLazy(JSONNode parent, string key)
		{
			this.parent = parent;
			this.key = key;
		}

		JSONNode Become(JSONNode node)
		{
			if (real is null)
			{
				real = node;
				if (!(parent is null))
					parent[key] = node;
			}
			return real;
		}

		public override JSONNode this[string k]
		{
			get { return real is null ? new JSONLazy(this, k) : real[k]; }
			set { Become(new JSONClass())[k] = value; }
		}

		public override string Value
		{
			get { return real is null ? null : real.Value; }
		}

		public override int Count
		{
			get { return real is null ? 0 : real.Count; }
		}

		public override void Add(JSONNode item)
		{
			Become(new JSONArray()).Add(item);
		}

		internal override bool IsNull
		{
			get { return real is null || real.IsNull; }
		}

		protected override IEnumerable<JSONNode> Children
		{
			get { return real is null ? Enumerable.Empty<JSONNode>() : real.Cast<JSONNode>(); }
		}

		public override JSONArray AsArray
		{
			// The empty array is not stored in the parent, unlike SimpleJSON, whose lazy node puts
			// the new array under its key so that items later added to it show up in the tree.
			get { return real is null ? new JSONArray() : real.AsArray; }
		}

		public override JSONClass AsObject
		{
			get { return real is null ? null : real.AsObject; }
		}

		public override string ToString()
		{
			return real is null ? "null" : real.ToString();
		}
	}
}
