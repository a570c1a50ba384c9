// Stand-in for the Unity engine's JsonUtility: public and [SerializeField] fields of [Serializable] types, arrays, List<T>, enums as ints (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, obj.GetType());
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			var o = New(type);
			FromJsonOverwrite(json, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			// Malformed text throws System.Text.Json's JsonException here. Unity's JsonUtility
			// throws an ArgumentException that reports a JSON parse error.
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			Fill(doc.RootElement, objectToOverwrite);
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var l = new List<FieldInfo>();
			for (; t != null && t != typeof(object) && t != typeof(ValueType) && t.Namespace != "UnityEngine"; t = t.BaseType)
				l.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
			return l;
		}
		static bool IsUnityStruct(Type t) => t.IsValueType && t.Namespace == "UnityEngine" && !t.IsEnum;
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsUnityStruct(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !Elem(t.GetElementType()).IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Namespace?.StartsWith("System") != true;
		}
		static Type Elem(Type t) => t;
		static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
			? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);

		static void WriteObject(Utf8JsonWriter w, object o, Type t)
		{
			w.WriteStartObject();
			if (IsUnityStruct(t))
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(o), f.FieldType, 0); }
			else
				foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(o), f.FieldType, 0); }
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteRawValue(((float)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
			else if (t == typeof(double)) w.WriteRawValue(((double)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
			else if (t == typeof(char)) w.WriteNumberValue((char)v);
			else if (t.IsPrimitive) w.WriteRawValue(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
			else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, et, depth + 1);
				w.WriteEndArray();
			}
			else if (depth > 10) w.WriteNullValue();
			else WriteObject(w, v ?? New(t), t);
		}

		static void Fill(JsonElement e, object o)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			var t = o.GetType();
			var fields = IsUnityStruct(t) ? t.GetFields(BindingFlags.Instance | BindingFlags.Public) : Fields(t);
			foreach (var f in fields)
				if (e.TryGetProperty(f.Name, out var p))
					try { f.SetValue(o, Read(p, f.FieldType, f.GetValue(o))); } catch (Exception) when (p.ValueKind == JsonValueKind.Null) { }
		}

		static object Read(JsonElement p, Type t, object current)
		{
			var ic = System.Globalization.CultureInfo.InvariantCulture;
			switch (p.ValueKind)
			{
				case JsonValueKind.String when t == typeof(string): return p.GetString();
				case JsonValueKind.Number when t.IsEnum: return Enum.ToObject(t, p.GetInt64());
				case JsonValueKind.Number when t.IsPrimitive: return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? p.GetDouble() : p.TryGetInt64(out var l) ? l : p.GetDouble(), t, ic);
				case JsonValueKind.True or JsonValueKind.False when t == typeof(bool): return p.GetBoolean();
				case JsonValueKind.Array when t.IsArray:
					{
						var et = t.GetElementType(); var items = p.EnumerateArray().ToList(); var a = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(Read(items[i], et, null), i);
						return a;
					}
				case JsonValueKind.Array when t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>):
					{
						var et = t.GetGenericArguments()[0]; var list = (IList)Activator.CreateInstance(t);
						foreach (var i in p.EnumerateArray()) list.Add(Read(i, et, null));
						return list;
					}
				case JsonValueKind.Object when !t.IsPrimitive && t != typeof(string):
					{
						var o = current ?? New(t);
						Fill(p, o);
						return o;
					}
			}
			return current ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
		}
	}
}
