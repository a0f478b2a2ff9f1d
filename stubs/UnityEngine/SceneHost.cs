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
		const int MaxDepth = 5;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly List<(string scene, Type script, Action<MonoBehaviour> setup)> held = new List<(string, Type, Action<MonoBehaviour>)>();
		static readonly List<(Type script, Action<Component> carries)> prefabs = new List<(Type, Action<Component>)>();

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

		// Every placeholder of the script's type gets what its prefab carries besides blank
		// references (parts, starting state), once its own references are filled.
		public static void Prefab(Type script, Action<Component> carries)
		{
			prefabs.Add((script, carries));
		}

		internal static void Reset() { held.Clear(); prefabs.Clear(); }

		// What a prefab file's part carries besides its type (an animator's controller).
		internal static void Carry(Component c)
		{
			foreach (var (script, carries) in prefabs.ToArray())
			{
				if (c != null && script.IsInstanceOfType(c)) carries(c);
			}
		}

		// The scripts of the scene's earlier roots: a scene's objects reference each other, so a later
		// root's reference of one's type is that script.
		static readonly List<Component> sceneRoots = new List<Component>();

		internal static void SceneLoaded(SceneData scene)
		{
			sceneRoots.Clear();
			foreach (var (name, script, setup) in held.ToArray())
			{
				if (name == scene.name) sceneRoots.Add(Put(scene, script, setup));
			}
			sceneRoots.Clear();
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
		// elements of arrays and lists the script has already sized. A script's reference to the type
		// of a script it is placed under (its screen's controller) is that script.
		static void Fill(Component script, List<Component> owners, bool elementsOnly, HashSet<Component> filled)
		{
			filled.Add(script);
			Fill((object)script, owners, elementsOnly, filled, 0);
		}

		// A field of a plain [Serializable] class is never null after deserialization: it gets an
		// instance, whose references are filled in turn.
		static void Fill(object script, List<Component> owners, bool elementsOnly, HashSet<Component> filled, int depth)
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
						if (elementsOnly) continue;
						if (CanMake(f.FieldType)) f.SetValue(script, Make(f.FieldType, f.Name, owners, filled));
						// Arrays, lists and serializable plain classes are never null after a scene's deserialization.
						else if (f.FieldType.IsArray) f.SetValue(script, Array.CreateInstance(f.FieldType.GetElementType(), 0));
						else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(f.FieldType));
						else if (IsPlain(f.FieldType) && depth < MaxDepth)
						{
							object plain = Activator.CreateInstance(f.FieldType, true);
							Fill(plain, owners, false, filled, depth + 1);
							f.SetValue(script, plain);
						}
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

		static bool IsPlain(Type type)
		{
			return type.IsClass && type.IsSerializable && !type.IsAbstract && !type.IsArray && !type.IsGenericType && type != typeof(string)
				&& !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static bool CanMake(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic)) return true;
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;
		}

		static Object Make(Type type, string name, List<Component> owners, HashSet<Component> filled)
		{
			if (type.Assembly != engine)
			{
				for (int i = owners.Count - 1; i >= 0; i--)
				{
					if (type.IsInstanceOfType(owners[i])) return owners[i];
				}
				foreach (var root in sceneRoots)
				{
					if (type.IsInstanceOfType(root)) return root;
				}
			}
			var go = Blank(name, owners[owners.Count - 1].transform);
			if (type == typeof(GameObject)) return go;
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			// A graphic the scene points at is some concrete graphic: a blank image stands for it.
			var c = go.AddComponent(type.IsAbstract ? typeof(UI.Image) : type);
			if (c == null) return c;
			if (type.Assembly != engine && owners.Count <= MaxDepth) Fill(c, new List<Component>(owners) { c }, false, filled);
			else if (type.Assembly != engine) filled.Add(c);
			foreach (var (script, carries) in prefabs.ToArray())
			{
				if (script.IsInstanceOfType(c)) carries(c);
			}
			return c;
		}
	}
}
