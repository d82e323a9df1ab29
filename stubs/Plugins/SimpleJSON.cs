// Stand-in for the SimpleJSON plug-in (the part that is absent from src/): JSON, JSONNode, JSONArray,
// JSONClass and JSONData with the members CJoystickMap calls; parsing through System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>Throws on text that is not JSON.</summary>
		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
				return JSONNode.From(doc.RootElement);
		}
	}

	/// <summary>
	/// A missing key or index reads as a lazy node that reads as null and turns into a value, an array
	/// or an object the moment something is written into it.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } set { } }

		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator JSONNode(string aValue) { return new JSONData(aValue); }
		public static implicit operator string(JSONNode aNode) { return aNode == null || aNode is JSONLazyCreator ? null : aNode.Value; }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder aSb) { aSb.Append("null"); }

		internal static JSONNode From(JsonElement aElement)
		{
			switch (aElement.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty p in aElement.EnumerateObject()) obj[p.Name] = From(p.Value);
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement e in aElement.EnumerateArray()) arr.Add(From(e));
					return arr;
				case JsonValueKind.String:
					return new JSONData(aElement.GetString());
				case JsonValueKind.Null:
					return new JSONData(null);
				default:
					// Numbers, true and false keep their JSON text and are marked raw, so they are
					// written back bare; SimpleJSON's own parser stores such values as plain
					// strings.
					return new JSONData(aElement.GetRawText()) { _raw = true };
			}
		}

		internal static void WriteString(StringBuilder aSb, string aText)
		{
			aSb.Append(JsonSerializer.Serialize(aText ?? ""));
		}
	}

	public class JSONData : JSONNode
	{
		string _value;
		internal bool _raw;

		public JSONData(string aValue) { _value = aValue; }

		public override string Value { get { return _value; } set { _value = value; _raw = false; } }

		public override int AsInt { set { base.AsInt = value; _raw = true; } }
		public override float AsFloat { set { base.AsFloat = value; _raw = true; } }

		/// <summary>
		/// A null value is written as null and a raw one as its text without quotes, whereas
		/// SimpleJSON's JSONData writes every value as a quoted string.
		/// </summary>
		internal override void Write(StringBuilder aSb)
		{
			if (_value == null) aSb.Append("null");
			else if (_raw) aSb.Append(_value);
			else WriteString(aSb, _value);
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> _list = new List<JSONNode>();

		public override int Count { get { return _list.Count; } }

		/// <summary>An index outside the array appends on write.</summary>
		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < _list.Count ? _list[aIndex] : new JSONLazyCreator(this, null); }
			set { if (aIndex >= 0 && aIndex < _list.Count) _list[aIndex] = value; else _list.Add(value); }
		}

		public void Add(JSONNode aItem) { _list.Add(aItem); }

		internal override void Write(StringBuilder aSb)
		{
			aSb.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0) aSb.Append(',');
				_list[i].Write(aSb);
			}
			aSb.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

		public override int Count { get { return _items.Count; } }

		public override JSONNode this[string aKey]
		{
			get
			{
				int i = IndexOf(aKey);
				return i >= 0 ? _items[i].Value : new JSONLazyCreator(this, aKey);
			}
			set
			{
				int i = IndexOf(aKey);
				if (i >= 0) _items[i] = new KeyValuePair<string, JSONNode>(aKey, value);
				else _items.Add(new KeyValuePair<string, JSONNode>(aKey, value));
			}
		}

		int IndexOf(string aKey)
		{
			for (int i = 0; i < _items.Count; i++)
				if (_items[i].Key == aKey) return i;
			return -1;
		}

		internal override void Write(StringBuilder aSb)
		{
			aSb.Append('{');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0) aSb.Append(',');
				WriteString(aSb, _items[i].Key);
				aSb.Append(':');
				_items[i].Value.Write(aSb);
			}
			aSb.Append('}');
		}
	}

	/// <summary>
	/// Stands for a missing key of an object (key set) or a missing index of an array (key null) until
	/// it is written to.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		readonly JSONNode _parent;
		readonly string _key;

		public JSONLazyCreator(JSONNode aParent, string aKey) { _parent = aParent; _key = aKey; }

		T Attach<T>(T aNode) where T : JSONNode
		{
			if (_key == null) _parent[_parent.Count] = aNode;
			else _parent[_key] = aNode;
			return aNode;
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Attach(new JSONClass())[aKey] = value; }
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Attach(new JSONArray()).Add(value); }
		}

		public override string Value { get { return ""; } set { Attach(new JSONData(value)); } }
		public override int AsInt { set { Attach(new JSONData(null)).AsInt = value; } }
		public override float AsFloat { set { Attach(new JSONData(null)).AsFloat = value; } }
		public override JSONArray AsArray { get { return Attach(new JSONArray()); } }
	}
}
