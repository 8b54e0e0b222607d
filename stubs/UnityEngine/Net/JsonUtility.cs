// Stand-in for UnityEngine's JsonUtility (the engine is not rebuilt): Unity's rules over System.Text.Json — public and [SerializeField] fields of [Serializable] types, arrays and lists; no properties, dictionaries or nullables.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Unity throws an ArgumentException when T is abstract or derives from UnityEngine.Object.
        /// This stub makes no such check on T and goes straight to parsing and building the object.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                return (T)ReadObject(doc.RootElement, typeof(T), 0);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            MemoryStream stream = new MemoryStream();
            JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, options))
            {
                WriteObject(w, obj, 0);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        private static FieldInfo[] Fields(Type t)
        {
            return fieldCache.GetOrAdd(t, type =>
            {
                List<FieldInfo> fields = new List<FieldInfo>();
                for (Type c = type; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                {
                    List<FieldInfo> own = new List<FieldInfo>();
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType, true))
                        {
                            own.Add(f);
                        }
                    }
                    fields.InsertRange(0, own);
                }
                return fields.ToArray();
            });
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (allowCollection && ElementType(t) != null)
            {
                return IsSerializable(ElementType(t), false);
            }
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            bool engineStruct = t.IsValueType && t.Namespace == "UnityEngine";
            return !system && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && !typeof(Object).IsAssignableFrom(t)
                && (t.IsDefined(typeof(SerializableAttribute), false) || engineStruct);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static object Create(Type t, int depth)
        {
            if (ElementType(t) != null)
            {
                return t.IsArray ? Array.CreateInstance(ElementType(t), 0) : Activator.CreateInstance(t);
            }
            object obj = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)
                : Activator.CreateInstance(t, true);
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in Fields(t))
                {
                    if (f.GetValue(obj) == null && f.FieldType != typeof(string))
                    {
                        f.SetValue(obj, Create(f.FieldType, depth + 1));
                    }
                }
            }
            return obj;
        }

        private static object ReadObject(JsonElement e, Type t, int depth)
        {
            object obj = Create(t, depth);
            foreach (FieldInfo f in Fields(t))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v) && depth < MaxDepth && TryRead(v, f.FieldType, depth + 1, out object value))
                {
                    f.SetValue(obj, value);
                }
            }
            return obj;
        }

        // A value of the wrong kind leaves the field as it was, as Unity does.
        private static bool TryRead(JsonElement v, Type t, int depth, out object value)
        {
            value = null;
            Type element = ElementType(t);
            if (t == typeof(string))
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    value = v.GetString();
                }
                else if (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
                {
                    value = v.GetRawText();
                }
            }
            else if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False)
                {
                    value = v.GetBoolean();
                }
            }
            else if (t.IsEnum || t.IsPrimitive)
            {
                string number = v.ValueKind == JsonValueKind.Number ? v.GetRawText() : v.ValueKind == JsonValueKind.String && !t.IsEnum ? v.GetString() : null;
                if (number != null)
                {
                    try
                    {
                        value = t == typeof(float) || t == typeof(double)
                            ? Convert.ChangeType(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture)
                            : t.IsEnum
                                ? Enum.ToObject(t, (long)decimal.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture))
                                : Convert.ChangeType(decimal.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (element != null)
            {
                if (v.ValueKind == JsonValueKind.Array)
                {
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        list.Add(TryRead(item, element, depth, out object x) ? x : element.IsValueType ? Activator.CreateInstance(element) : element == typeof(string) ? null : Create(element, depth));
                    }
                    if (t.IsArray)
                    {
                        Array array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        value = array;
                    }
                    else
                    {
                        value = list;
                    }
                }
            }
            else if (v.ValueKind == JsonValueKind.Object)
            {
                value = ReadObject(v, t, depth);
            }
            return value != null;
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            Type element = ElementType(t);
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? string.Empty);
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t == typeof(float))
            {
                // For float here and double below, System.Text.Json writes a whole value without a
                // fractional part, as 1 where Unity writes 1.0. Text compared with Unity's output
                // can therefore differ for such values.
                w.WriteNumberValue((float)v);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)v);
            }
            else if (t == typeof(ulong))
            {
                w.WriteNumberValue((ulong)v);
            }
            else if (t.IsEnum || t.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (element != null)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)v ?? new object[0])
                {
                    WriteValue(w, item, element, depth);
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, v ?? Create(t, depth), depth);
            }
        }
    }
}
