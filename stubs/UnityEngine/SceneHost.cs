// Part of the engine stand-in: what a scene file would hold. The engine has no scene files, so a
// screen's root script is held for its scene by name and put into the scene when it loads, with its
// serialized references filled with blank placeholder objects, as the scene's deserialization would
// have set them before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class SceneHost
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// How deep placeholders of scripts get placeholders of their own (a dialog's buttons).
		const int MaxDepth = 5;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly List<(string scene, Type script, Action<MonoBehaviour> setup)> held = new List<(string, Type, Action<MonoBehaviour>)>();

		// Every later load of the scene gets a root holding the script. The setup sets what the scene
		// would (values, array sizes, objects it adds); placeholders fill what it leaves null.
		public static void Hold(string scene, Type script, Action<MonoBehaviour> setup = null)
		{
			held.Add((scene, script, setup));
		}

		// A root holding the script, put into the active scene now.
		public static MonoBehaviour Place(Type script, Action<MonoBehaviour> setup = null)
		{
			return Put(SceneManager.ActiveSceneData, script, setup);
		}

		internal static void Reset() { held.Clear(); }

		internal static void SceneLoaded(SceneData scene)
		{
			foreach (var (name, script, setup) in held.ToArray())
			{
				if (name == scene.name) Put(scene, script, setup);
			}
		}

		// Built with the lifecycle held, then woken as a loaded scene's objects are: all before Awake.
		// What the setup adds is filled after it: the null elements of arrays it sizes, and the
		// references of scripts it puts into the tree.
		static MonoBehaviour Put(SceneData scene, Type script, Action<MonoBehaviour> setup)
		{
			var filled = new HashSet<Component>();
			MonoBehaviour root;
			EngineLoop.lifecycleSuspended++;
			try
			{
				var go = Blank(script.Name, null);
				go.MoveToScene(scene);
				root = (MonoBehaviour)go.AddComponent(script);
				Fill(root, new List<Component> { root }, false, filled);
				if (setup != null)
				{
					setup(root);
					foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
					{
						if (c.GetType().Assembly == engine) continue;
						bool known = filled.Contains(c);
						Fill(c, c == root ? new List<Component> { root } : new List<Component> { root, c }, known, filled);
					}
				}
			}
			finally
			{
				EngineLoop.lifecycleSuspended--;
			}
			var before = new List<(GameObject, bool)>();
			foreach (var t in root.GetComponentsInChildren<Transform>(true)) before.Add((t.gameObject, false));
			EngineLoop.ApplyActivation(before);
			return root;
		}

		static GameObject Blank(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.AddComponent(typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		// Serialized Component/GameObject fields left null get a placeholder child; so do the null
		// elements of arrays and lists the script has already sized. Other arrays, lists and
		// serializable classes left null get an empty one. A script's reference to the type
		// of a script it is placed under (its screen's controller) is that script.
		static void Fill(Component script, List<Component> owners, bool elementsOnly, HashSet<Component> filled)
		{
			filled.Add(script);
			for (var t = script.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			{
				foreach (var f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object value = f.GetValue(script);
					if (value == null)
					{
						if (elementsOnly) continue;
						if (CanMake(f.FieldType)) f.SetValue(script, Make(f.FieldType, f.Name, owners, filled));
						else if (f.FieldType.IsArray) f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						else if (IsPlain(f.FieldType)) f.SetValue(script, Activator.CreateInstance(f.FieldType));
					}
					else if (value is Array array && CanMake(f.FieldType.GetElementType()))
					{
						for (int i = 0; i < array.Length; i++)
						{
							if (array.GetValue(i) == null) array.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, owners, filled), i);
						}
					}
					else if (value is IList list && f.FieldType.IsGenericType && CanMake(f.FieldType.GetGenericArguments()[0]))
					{
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null) list[i] = Make(f.FieldType.GetGenericArguments()[0], f.Name + i, owners, filled);
						}
					}
				}
			}
		}

		// A serialized list or plain serializable class, which a scene never leaves null.
		static bool IsPlain(Type type)
		{
			if (!type.IsClass || type.IsAbstract || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
			if (type.IsGenericType) return type.GetGenericTypeDefinition() == typeof(List<>);
			return type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null;
		}

		static bool CanMake(Type type)
		{
			if (type == typeof(GameObject)) return true;
			return typeof(Component).IsAssignableFrom(type) && !type.ContainsGenericParameters && Concrete(type) != null;
		}

		// An abstract engine type (a Graphic, a Selectable) is held as its first concrete kind by name.
		static Type Concrete(Type type)
		{
			if (!type.IsAbstract) return type;
			if (type.Assembly != engine) return null;
			return engine.GetTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).OrderBy(t => t.Name).FirstOrDefault();
		}

		static Object Make(Type type, string name, List<Component> owners, HashSet<Component> filled)
		{
			if (type.Assembly != engine)
			{
				for (int i = owners.Count - 1; i >= 0; i--)
				{
					if (type.IsInstanceOfType(owners[i])) return owners[i];
				}
			}
			var go = Blank(name, owners[owners.Count - 1].transform);
			if (type == typeof(GameObject)) return go;
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			var c = go.AddComponent(Concrete(type));
			if (c == null || type.Assembly == engine) return c;
			if (owners.Count <= MaxDepth) Fill(c, new List<Component>(owners) { c }, false, filled);
			else filled.Add(c);
			return c;
		}
	}
}
