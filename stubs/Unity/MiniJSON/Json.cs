// MiniJSON replacement: JSON text to and from Dictionary<string,object>, List<object>, long, double, string, bool and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Parses a JSON text; returns null when the text is null or not valid JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}

			try
			{
				// JsonDocument throws for nesting deeper than its default limit of 64, so such
				// input gives null here; MiniJSON's own parser has no such limit.
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, obj);
			return builder.ToString();
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					if (element.TryGetInt64(out integer))
					{
						return integer;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void WriteValue(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is Enum)
			{
				// Enums go out as their number here. MiniJSON's own Serialize writes an enum's
				// name as a string.
				builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				WriteObject(builder, (IDictionary)value);
			}
			else if (value is IEnumerable)
			{
				WriteArray(builder, (IEnumerable)value);
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteObject(StringBuilder builder, IDictionary dict)
		{
			bool first = true;
			builder.Append('{');
			foreach (DictionaryEntry entry in dict)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteString(builder, entry.Key.ToString());
				builder.Append(':');
				WriteValue(builder, entry.Value);
				first = false;
			}
			builder.Append('}');
		}

		private static void WriteArray(StringBuilder builder, IEnumerable items)
		{
			bool first = true;
			builder.Append('[');
			foreach (object item in items)
			{
				if (!first)
				{
					builder.Append(',');
				}
				WriteValue(builder, item);
				first = false;
			}
			builder.Append(']');
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					default:
						if (c < 32 || c > 126)
						{
							builder.Append("\\u");
							builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
