// Part of the engine stand-in: what a scene file would hold. The engine has no scene files, so a
// screen's root script is held for its scene by name and put into the scene when it loads, with its
// serialized references filled with blank placeholder objects, as the scene's deserialization would
// have set them before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class SceneHost
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// How deep placeholders of scripts get placeholders of their own (a dialog's buttons).
		const int MaxDepth = 3;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly List<(string scene, Type script, Action<MonoBehaviour> setup)> held = new List<(string, Type, Action<MonoBehaviour>)>();

		// Every later load of the scene gets a root holding the script.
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
		static MonoBehaviour Put(SceneData scene, Type script, Action<MonoBehaviour> setup)
		{
			var made = new List<GameObject>();
			MonoBehaviour root;
			EngineLoop.lifecycleSuspended++;
			try
			{
				var go = Blank(script.Name, null, made);
				go.MoveToScene(scene);
				root = (MonoBehaviour)go.AddComponent(script);
				Fill(root, go.transform, 0, made);
				setup?.Invoke(root);
			}
			finally
			{
				EngineLoop.lifecycleSuspended--;
			}
			var before = new List<(GameObject, bool)>();
			foreach (var go in made) before.Add((go, false));
			EngineLoop.ApplyActivation(before);
			return root;
		}

		static GameObject Blank(string name, Transform parent, List<GameObject> made)
		{
			var go = new GameObject(name);
			go.AddComponent(typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			made.Add(go);
			return go;
		}

		// Serialized Component/GameObject fields left null get a placeholder child; so do the null
		// elements of arrays and lists the script has already sized.
		static void Fill(Component script, Transform owner, int depth, List<GameObject> made)
		{
			for (var t = script.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
			{
				foreach (var f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object value = f.GetValue(script);
					if (value == null)
					{
						if (CanMake(f.FieldType)) f.SetValue(script, Make(f.FieldType, f.Name, owner, depth, made));
					}
					else if (value is Array array && CanMake(f.FieldType.GetElementType()))
					{
						for (int i = 0; i < array.Length; i++)
						{
							if (array.GetValue(i) == null) array.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, owner, depth, made), i);
						}
					}
					else if (value is IList list && f.FieldType.IsGenericType && CanMake(f.FieldType.GetGenericArguments()[0]))
					{
						for (int i = 0; i < list.Count; i++)
						{
							if (list[i] == null) list[i] = Make(f.FieldType.GetGenericArguments()[0], f.Name + i, owner, depth, made);
						}
					}
				}
			}
		}

		static bool CanMake(Type type)
		{
			if (type == typeof(GameObject)) return true;
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
		}

		static Object Make(Type type, string name, Transform owner, int depth, List<GameObject> made)
		{
			var go = Blank(name, owner, made);
			if (type == typeof(GameObject)) return go;
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			var c = go.AddComponent(type);
			if (c != null && type.Assembly != engine && depth < MaxDepth) Fill(c, go.transform, depth + 1, made);
			return c;
		}
	}
}
