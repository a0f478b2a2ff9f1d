// Stand-in for UnityEngine.GameObject: components, activation and the scene it lives in.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformRef;
		internal SceneData sceneData;
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}

		// An asset template (a loaded prefab) lives in no scene and never runs.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transformRef = new Transform();
			transformRef.Attach(this);
			components.Add(transformRef);
			if (inScene)
			{
				EngineLoop.Register(this);
				MoveToScene(SceneManager.ActiveSceneData);
			}
		}

		internal bool isAsset { get { return sceneData == null && transformRef.parent == null; } }

		public Transform transform { get { return transformRef; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active) return false;
				var p = transformRef.parent;
				if (p == null) return sceneData != null;
				return p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			var before = EngineLoop.ActiveStates(this);
			active = value;
			EngineLoop.ApplyActivation(before);
		}

		internal void SetActiveRaw(bool value) { active = value; }

		internal void MoveToScene(SceneData target)
		{
			if (sceneData != null) sceneData.roots.Remove(this);
			sceneData = target;
			if (target != null) target.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return null;
			if (componentType == typeof(RectTransform))
			{
				if (transformRef is RectTransform) return null;
				var rt = new RectTransform();
				transformRef.ReplaceWith(rt);
				components[components.IndexOf(transformRef)] = rt;
				transformRef = rt;
				return rt;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var t in req.types)
				{
					if (t != null && GetComponent(t) == null) AddComponent(t);
				}
			}
			if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it already has one.");
				return null;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			components.Add(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
			{
				if (!c.destroyed && c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectInChildren(this, includeInactive, list, true);
			return list.ToArray();
		}

		// The object asked is always searched, as Unity does; includeInactive decides its children,
		// each judged by its own flag and those of the objects between it and the one asked.
		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list, bool asked = false)
		{
			if (!includeInactive && !asked && !go.activeSelf) return;
			foreach (var c in go.components)
			{
				if (!c.destroyed && c is T t) list.Add(t);
			}
			foreach (var child in go.transformRef.children) CollectInChildren(child.gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transformRef; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				if (c is MonoBehaviour mb && !c.destroyed) received |= Messages.Send(mb, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			foreach (var go in EngineLoop.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0)
				{
					if (go.name == name) return go;
				}
				else if (go.transformRef.parent == null)
				{
					string path = name.TrimStart('/');
					int slash = path.IndexOf('/');
					if (path.Substring(0, slash) != go.name) continue;
					var t = go.transformRef.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}
	}
}
