// Stand-in for UnityEngine.JsonUtility over System.Text.Json, with the engine's rules: public and [SerializeField]
// fields (no properties), nested [Serializable] types, arrays and lists; dictionaries and engine objects are left out.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			try
			{
				// T is not checked here; Unity's FromJson throws an ArgumentException for types
				// derived from UnityEngine.Object and points to FromJsonOverwrite instead.
				return JsonSerializer.Deserialize<T>(json, options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		static void UseFields(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			Type type = info.Type;
			if (!type.IsValueType)
			{
				// Objects are made without a public constructor too.
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) info.CreateObject = () => Activator.CreateInstance(type, true);
				else info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
			}
			info.Properties.Clear();
			var fields = new List<FieldInfo>();
			for (var t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			foreach (var f in fields)
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				if (!Supported(f.FieldType, true)) continue;
				var field = f;
				var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = o => field.GetValue(o) ?? Blank(field.FieldType);
				p.Set = (o, v) => field.SetValue(o, v);
				info.Properties.Add(p);
			}
		}

		static bool Plain(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string);
		}

		static bool Supported(Type type, bool allowCollection)
		{
			if (Plain(type)) return true;
			if (allowCollection && type.IsArray && type.GetArrayRank() == 1) return Supported(type.GetElementType(), false);
			if (allowCollection && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Supported(type.GetGenericArguments()[0], false);
			if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsGenericType) return false;
			if (type.Assembly == typeof(object).Assembly) return false;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		// Null strings, lists and nested objects are written as empty ones.
		static object Blank(Type type)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsValueType) return null;
			return Activator.CreateInstance(type, true);
		}
	}

	public static class Caching
	{
		// This engine keeps no asset bundle cache, so there is nothing to clear.
		public static bool ClearCache() { return true; }
	}
}
