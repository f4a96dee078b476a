// Stand-in for MiniJSON: JSON to and from Dictionary<string, object>/List<object>/long/double/string/bool, through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					if (!reader.Read())
					{
						return null;
					}
					object value = ReadValue(reader);
					// Text after the first value, other than whitespace, makes this stub return
					// null, unlike MiniJSON, which parses the first value and ignores the rest.
					return reader.Read() ? null : value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ReadValue(JsonTextReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					var dict = new Dictionary<string, object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndObject)
					{
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
					return dict;
				case JsonToken.StartArray:
					var list = new List<object>();
					while (reader.Read() && reader.TokenType != JsonToken.EndArray)
					{
						list.Add(ReadValue(reader));
					}
					return list;
				case JsonToken.Integer:
					return reader.Value is long ? reader.Value : Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.Float:
					return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.String:
				case JsonToken.Boolean:
					return reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}

		public static string Serialize(object obj)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(text))
			{
				WriteValue(writer, obj);
			}
			return text.ToString();
		}

		private static void WriteValue(JsonTextWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else if (value is string || value is bool || value is char)
			{
				writer.WriteValue(value);
			}
			else if (value is IDictionary dict)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					writer.WritePropertyName(entry.Key.ToString());
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable items)
			{
				writer.WriteStartArray();
				foreach (object item in items)
				{
					WriteValue(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float || value is double || value is decimal)
			{
				// A float is widened to double before "R" formatting, so 0.1f comes out with the
				// extra digits of its double form rather than as 0.1, unlike MiniJSON, which
				// formats a float as a float.
				writer.WriteRawValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
			{
				writer.WriteValue(value);
			}
			else
			{
				writer.WriteValue(value.ToString());
			}
		}
	}
}
