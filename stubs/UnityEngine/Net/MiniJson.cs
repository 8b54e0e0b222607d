// Stand-in for Unity IAP's MiniJson (UnityEngine.Purchasing): JSON to and from Dictionary<string, object>, List<object>, long, double, bool and string.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        /// <summary>
        /// A null string throws ArgumentNullException here, because only JsonException is caught,
        /// whereas Unity's MiniJson returns null.
        /// </summary>
        public static object JsonDecode(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Decode(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string JsonEncode(object json)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Encode(w, json);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static object Decode(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> obj = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Decode(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Decode(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Encode(Utf8JsonWriter w, object value)
        {
            if (value == null)
            {
                w.WriteNullValue();
            }
            else if (value is string s)
            {
                w.WriteStringValue(s);
            }
            else if (value is bool b)
            {
                w.WriteBooleanValue(b);
            }
            else if (value is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Encode(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable items)
            {
                w.WriteStartArray();
                foreach (object item in items)
                {
                    Encode(w, item);
                }
                w.WriteEndArray();
            }
            else if (value is float || value is double || value is decimal)
            {
                // A float is widened to double first, so 0.1f is written as 0.10000000149011612,
                // whereas Unity's MiniJson writes a float with the round-trip format, giving 0.1.
                w.WriteNumberValue(System.Convert.ToDouble(value));
            }
            else if (value is System.Enum || value.GetType().IsPrimitive && !(value is char))
            {
                w.WriteNumberValue(System.Convert.ToInt64(value));
            }
            else
            {
                w.WriteStringValue(value.ToString());
            }
        }
    }
}
