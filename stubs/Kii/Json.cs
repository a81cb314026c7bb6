// Stands for the Kii SDK's JsonOrg package (JSON.org's JSONObject/JSONArray ported to C#): JSON text read
// with System.Text.Json and written back; values are kept as string, bool, long, double, JsonObject,
// JsonArray or null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace JsonOrg
{
	public class JsonObject
	{
		internal readonly Dictionary<string, object> map = new Dictionary<string, object>();

		public JsonObject() {}

		public JsonObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonObject read = Json.Read(doc.RootElement) as JsonObject;
				if (read == null) throw new FormatException("JsonObject: the text is not a JSON object");
				foreach (KeyValuePair<string, object> each in read.map) map[each.Key] = each.Value;
			}
		}

		public bool Has(string key) { return map.ContainsKey(key); }

		public IEnumerable<string> Keys() { return new List<string>(map.Keys); }

		public object Get(string key)
		{
			object value;
			if (!map.TryGetValue(key, out value)) throw new KeyNotFoundException("JsonObject has no key " + key);
			return value;
		}

		public JsonObject Put(string key, object value)
		{
			map[key] = Json.Normalize(value);
			return this;
		}

		public object Remove(string key)
		{
			object value;
			if (map.TryGetValue(key, out value)) map.Remove(key);
			return value;
		}

		public string GetString(string key) { return Read<string>(key, Json.As); }
		public string OptString(string key, string fallback) { return Opt(key, Json.As, fallback); }
		public int GetInt(string key) { return checked((int)GetLong(key)); }
		public int OptInt(string key, int fallback) { long v; return Json.AsLong(Opt(key), out v) && v >= int.MinValue && v <= int.MaxValue ? (int)v : fallback; }
		public long GetLong(string key) { return Read<long>(key, Json.AsLong); }
		public long OptLong(string key, long fallback) { return Opt(key, Json.AsLong, fallback); }
		public double GetDouble(string key) { return Read<double>(key, Json.AsDouble); }
		public double OptDouble(string key, double fallback) { return Opt(key, Json.AsDouble, fallback); }
		public bool GetBoolean(string key) { return Read<bool>(key, Json.AsBool); }
		public bool OptBoolean(string key, bool fallback) { return Opt(key, Json.AsBool, fallback); }
		public JsonObject GetJsonObject(string key) { return Read<JsonObject>(key, Json.As); }
		public JsonArray GetJsonArray(string key) { return Read<JsonArray>(key, Json.As); }

		T Read<T>(string key, Json.Reader<T> reader)
		{
			T result;
			if (!reader(Get(key), out result)) throw new InvalidCastException("JsonObject: " + key + " does not hold a " + typeof(T).Name);
			return result;
		}

		object Opt(string key)
		{
			object value;
			map.TryGetValue(key, out value);
			return value;
		}

		T Opt<T>(string key, Json.Reader<T> reader, T fallback)
		{
			T result;
			return reader(Opt(key), out result) ? result : fallback;
		}

		public override string ToString() { return Json.Write(this); }
	}

	public class JsonArray
	{
		internal readonly List<object> list = new List<object>();

		/// <summary>
		/// In this stub JsonArray has no public constructor or members, so it can only come from
		/// JSON text and be written back. JSON.org's JSONArray, by contrast, can be built and read
		/// item by item.
		/// </summary>
		internal JsonArray() {}
	}

	static class Json
	{
		internal delegate bool Reader<T>(object value, out T result);

		internal static bool As<T>(object value, out T result) where T : class
		{
			result = value as T;
			return result != null;
		}

		internal static bool AsLong(object value, out long result)
		{
			result = 0;
			if (value is long) { result = (long)value; return true; }
			if (value is double && Math.Floor((double)value) == (double)value && Math.Abs((double)value) < 9e18) { result = (long)(double)value; return true; }
			return value is string && long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
		}

		internal static bool AsDouble(object value, out double result)
		{
			result = 0;
			if (value is long) { result = (long)value; return true; }
			if (value is double) { result = (double)value; return true; }
			return value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		internal static bool AsBool(object value, out bool result)
		{
			result = false;
			if (value is bool) { result = (bool)value; return true; }
			return value is string && bool.TryParse((string)value, out result);
		}

		/// <summary>Brings a value to the JSON types kept here; byte arrays become base64 and URIs text.</summary>
		internal static object Normalize(object value)
		{
			if (value == null || value is string || value is bool || value is long || value is double || value is JsonObject || value is JsonArray) return value;
			if (value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint) return Convert.ToInt64(value);
			if (value is float || value is decimal) return Convert.ToDouble(value);
			if (value is byte[]) return Convert.ToBase64String((byte[])value);
			if (value is Uri) return value.ToString();
			throw new ArgumentException("Not a JSON value: " + value.GetType());
		}

		internal static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject obj = new JsonObject();
					foreach (JsonProperty p in e.EnumerateObject()) obj.map[p.Name] = Read(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonArray array = new JsonArray();
					foreach (JsonElement each in e.EnumerateArray()) array.list.Add(Read(each));
					return array;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		internal static string Write(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream)) Write(w, value);
				return System.Text.Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null) w.WriteNullValue();
			else if (value is string) w.WriteStringValue((string)value);
			else if (value is bool) w.WriteBooleanValue((bool)value);
			else if (value is long) w.WriteNumberValue((long)value);
			else if (value is double) w.WriteNumberValue((double)value);
			else if (value is JsonArray)
			{
				w.WriteStartArray();
				foreach (object each in ((JsonArray)value).list) Write(w, each);
				w.WriteEndArray();
			}
			else
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> each in ((JsonObject)value).map)
				{
					w.WritePropertyName(each.Key);
					Write(w, each.Value);
				}
				w.WriteEndObject();
			}
		}
	}
}
