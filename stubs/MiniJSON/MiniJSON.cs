// Stand-in for the MiniJSON library (static class MiniJSON); written from the game's callers.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJSON
{
	static bool lastSuccess = true;
	static string lastErrorSnippet = string.Empty;

	/// <summary>IDictionary to an object, IList to an array, strings, numbers, bools and null; anything else as its text.</summary>
	public static string jsonEncode(object json)
	{
		StringBuilder sb = new StringBuilder();
		Write(sb, json);
		return sb.ToString();
	}

	/// <summary>Objects to Hashtable, arrays to ArrayList, numbers to double; null when the text is not JSON.</summary>
	public static object jsonDecode(string json)
	{
		lastSuccess = false;
		lastErrorSnippet = string.Empty;
		if (json == null)
			return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				lastSuccess = true;
				return Read(doc.RootElement);
			}
		}
		catch (JsonException e)
		{
			int at = PositionOf(json, e.LineNumber ?? 0, e.BytePositionInLine ?? 0);
			int from = Math.Max(0, at - 20);
			lastErrorSnippet = json.Substring(from, Math.Min(json.Length, at + 20) - from);
			return null;
		}
	}

	public static bool lastDecodeSuccessful()
	{
		return lastSuccess;
	}

	/// <summary>The text around where the last failed decode stopped.</summary>
	public static string getLastErrorSnippet()
	{
		return lastErrorSnippet;
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject())
				table[p.Name] = Read(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(Read(item));
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	static void Write(StringBuilder sb, object value)
	{
		if (value == null)
			sb.Append("null");
		else if (value is string)
			sb.Append('"').Append(JsonEncodedText.Encode(value.ToString(), JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString()).Append('"');
		else if (value is bool)
			sb.Append((bool)value ? "true" : "false");
		else if (value is IDictionary)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
					sb.Append(',');
				first = false;
				Write(sb, entry.Key.ToString());
				sb.Append(':');
				Write(sb, entry.Value);
			}
			sb.Append('}');
		}
		else if (value is IList)
		{
			sb.Append('[');
			bool first = true;
			foreach (object item in (IList)value)
			{
				if (!first)
					sb.Append(',');
				first = false;
				Write(sb, item);
			}
			sb.Append(']');
		}
		else if (value.GetType().IsPrimitive)
			sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		else
			Write(sb, value.ToString());
	}

	static int PositionOf(string text, long line, long bytesInLine)
	{
		int at = 0;
		for (long l = 0; l < line && at < text.Length; at++)
			if (text[at] == '\n')
				l++;
		return (int)Math.Min(text.Length, at + bytesInLine);
	}
}
