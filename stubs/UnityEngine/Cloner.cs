// Part of the engine stand-in: Instantiate's copy of a GameObject tree with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CloneAsset();

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			GameObject root;
			EngineLoop.lifecycleSuspended++;
			try
			{
				root = CloneObject(source, null, map, made);
				root.name = source.name + "(Clone)";
				foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
				{
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
				}
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue)
				{
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
				else if (worldSpace)
				{
					root.transform.position = source.transform.position;
					root.transform.rotation = source.transform.rotation;
				}
			}
			finally
			{
				EngineLoop.lifecycleSuspended--;
			}
			var before = new List<(GameObject, bool)>();
			foreach (var go in made) before.Add((go, false));
			EngineLoop.ApplyActivation(before);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var go = new GameObject(source.name);
			made.Add(go);
			map[source] = go;
			go.SetActiveRaw(source.activeSelf);
			if (source.transform is RectTransform) go.AddComponent(typeof(RectTransform));
			CopyTransform(source.transform, go.transform);
			map[source.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
				go.components.Add(copy);
				EngineLoop.ComponentAdded(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.children) CloneObject(child.gameObject, go.transform, map, made);
			return go;
		}

		static void CopyTransform(Transform from, Transform to)
		{
			to.localPos = from.localPos;
			to.localRot = from.localRot;
			to.localScl = from.localScl;
			if (from is RectTransform rf)
			{
				var rt = (RectTransform)to;
				rt.anchorMin = rf.anchorMin;
				rt.anchorMax = rf.anchorMax;
				rt.pivot = rf.pivot;
				rt.sizeDelta = rf.sizeDelta;
			}
		}

		// Engine components keep all their state; scripts keep what Unity serializes.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == engine;
				foreach (var f in t.GetFields(Flags))
				{
					if (!engineType && !IsSerialized(f)) continue;
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (TryCopy(f.GetValue(from), f.FieldType, map, 0, out object value)) f.SetValue(to, value);
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// False when the value is not copied (not serialized by the engine): the copy keeps its own.
		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = null;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || depth > 7) return false;
			// A null field stays null here; Unity's serializer has no null for a string, array,
			// list or plain serializable class and gives the copy an empty or new one.
			if (value == null) return !type.IsValueType;
			if (value is Object o)
			{
				result = map.TryGetValue(o, out var mapped) ? mapped : o;
				return true;
			}
			if (type.IsValueType || value is string)
			{
				result = value;
				return true;
			}
			if (type.IsArray)
			{
				var src = (Array)value;
				Type et = type.GetElementType();
				var arr = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					if (!TryCopy(src.GetValue(i), et, map, depth + 1, out object e)) return false;
					arr.SetValue(e, i);
				}
				result = arr;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					if (!TryCopy(item, et, map, depth + 1, out object e)) return false;
					list.Add(e);
				}
				result = list;
				return true;
			}
			// The copy takes the value's runtime type; Unity, without SerializeReference, rebuilds
			// such a field as its declared type, so a derived instance is cut down to the base
			// class's fields and an object-typed field is not copied at all.
			Type vt = value.GetType();
			if (!vt.IsDefined(typeof(SerializableAttribute), false) || typeof(IEnumerable).IsAssignableFrom(vt)) return false;
			object copy = vt.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(vt) : RuntimeHelpers.GetUninitializedObject(vt);
			for (var t = vt; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
					if (TryCopy(f.GetValue(value), f.FieldType, map, depth + 1, out object e)) f.SetValue(copy, e);
				}
			}
			result = copy;
			return true;
		}
	}
}
