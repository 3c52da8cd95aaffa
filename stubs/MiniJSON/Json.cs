// Stands in for MiniJSON (Json.Deserialize/Serialize), handing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            if (v == null) w.WriteNullValue();
            else if (v is string || v is char) w.WriteStringValue(v.ToString());
            else if (v is bool) w.WriteBooleanValue((bool)v);
            else if (v is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    w.WritePropertyName(e.Key.ToString());
                    Write(w, e.Value);
                }
                w.WriteEndObject();
            }
            else if (v is IList)
            {
                w.WriteStartArray();
                foreach (object item in (IList)v) Write(w, item);
                w.WriteEndArray();
            }
            else if (v is float) w.WriteNumberValue((float)v);
            else if (v is double || v is decimal) w.WriteNumberValue(Convert.ToDouble(v));
            else if (v is ulong) w.WriteNumberValue((ulong)v);
            else if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long)
                w.WriteNumberValue(Convert.ToInt64(v));
            else w.WriteStringValue(v.ToString());
        }
    }
}
