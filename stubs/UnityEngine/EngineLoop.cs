// The player loop of the engine stand-in: object registry, lifecycle messages, frames on a simulated clock,
// delayed destruction and scene operations. Called by the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object target, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly List<(AsyncOperation op, Action action, int frame)> sceneOps = new List<(AsyncOperation, Action, int)>();
		static readonly List<Action> nextFrame = new List<Action>();
		internal static int lifecycleSuspended;

		public static void Configure(string persistentDataPath, string assetsPath)
		{
			Application.dataPath = persistentDataPath;
			Application.assetsPath = assetsPath;
		}

		public static void Reset()
		{
			foreach (var scene in new List<SceneData>(SceneManager.AllScenes()))
			{
				foreach (var go in scene.roots.ToArray()) DestroyNow(go);
			}
			foreach (var go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			sceneOps.Clear();
			nextFrame.Clear();
			lifecycleSuspended = 0;
			Coroutines.Reset();
			Time.Reset();
			Input.Reset();
			Application.targetFrameRate = -1;
			Application.quit = false;
			Resources.Reset();
			SceneManager.Reset();
			SceneHost.Reset();
			// Every reset seeds Random with 0, so runs give the same numbers; Unity seeds its
			// generator differently at each launch.
			Random.generator = new System.Random(0);
		}

		public static void Boot(Assembly game, string firstScene = "Title")
		{
			var before = new List<MethodInfo>();
			var after = new List<MethodInfo>();
			foreach (var type in game.GetTypes())
			{
				foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (attr == null) continue;
					(attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? before : after).Add(m);
				}
			}
			foreach (var m in before) InvokeStatic(m);
			SceneManager.Load(firstScene, LoadSceneMode.Single, true);
			foreach (var m in after) InvokeStatic(m);
		}

		static void InvokeStatic(MethodInfo m)
		{
			try
			{
				m.Invoke(null, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		public static void RunFrame()
		{
			Time.Advance();
			var actions = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (var a in actions) a();
			// What was destroyed between frames is gone before any Start.
			RunDestroys();
			StartPending();
			// FixedUpdate runs exactly once a frame here; Unity runs it zero or more times a
			// frame, as many fixed timesteps as fit in the time that passed.
			CallAll("FixedUpdate");
			CallAll("Update");
			Coroutines.Step(false);
			CallAll("LateUpdate");
			RunSceneOperations();
			Coroutines.Step(true);
			RunDestroys();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		public static bool QuitRequested { get { return Application.quit; } }

		internal static void NextFrame(Action action) { nextFrame.Add(action); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (var go in objects.ToArray())
			{
				if (!go.destroyed) yield return go;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var go in AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		// Awake and OnEnable run inside AddComponent when the GameObject is active.
		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (lifecycleSuspended > 0 || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Messages.Call(mb, "Awake");
			if (mb.isEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Notify(mb, true);
		}

		// OnEnable or OnDisable, each once for a change: an activation nested in another's Awake or
		// OnEnable may already have told the script.
		internal static void Notify(MonoBehaviour mb, bool enabled)
		{
			if (mb.live == enabled) return;
			mb.live = enabled;
			Messages.Call(mb, enabled ? "OnEnable" : "OnDisable");
		}

		// The activity of a GameObject and its descendants, before a change.
		internal static List<(GameObject, bool)> ActiveStates(GameObject go)
		{
			var list = new List<(GameObject, bool)>();
			Collect(go, list);
			return list;
		}

		static void Collect(GameObject go, List<(GameObject, bool)> list)
		{
			list.Add((go, go.activeInHierarchy));
			foreach (var child in go.transform.children) Collect(child.gameObject, list);
		}

		// Sends Awake/OnEnable or OnDisable to the scripts whose GameObject changed activity.
		internal static void ApplyActivation(List<(GameObject, bool)> before)
		{
			if (lifecycleSuspended > 0) return;
			foreach (var (go, was) in before)
			{
				bool now = go.activeInHierarchy;
				if (now == was || go.destroyed) continue;
				foreach (var c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (now)
					{
						if (!go.activeInHierarchy) break;
						if (!mb.awoken)
						{
							mb.awoken = true;
							Messages.Call(mb, "Awake");
						}
						if (mb.isEnabled && !mb.destroyed) Notify(mb, true);
					}
					else
					{
						if (mb.awoken && mb.isEnabled) Notify(mb, false);
						Coroutines.StopAll(mb);
					}
				}
			}
		}

		// Start runs once, before the script's first Update.
		static void StartPending()
		{
			for (int round = 0; round < 8; round++)
			{
				bool any = false;
				foreach (var mb in behaviours.ToArray())
				{
					if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					any = true;
					if (Messages.Call(mb, "Start") is IEnumerator routine && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
				}
				if (!any) return;
			}
		}

		static void CallAll(string message)
		{
			foreach (var mb in behaviours.ToArray())
			{
				if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, message);
			}
		}

		internal static void QueueSceneOperation(AsyncOperation op, Action action)
		{
			sceneOps.Add((op, action, Time.frameCount));
		}

		// Scene loads finish on a later frame, one after the other, held while allowSceneActivation is false.
		static void RunSceneOperations()
		{
			while (sceneOps.Count > 0)
			{
				var (op, action, frame) = sceneOps[0];
				if (frame >= Time.frameCount) return;
				if (!op.allowSceneActivation)
				{
					op.SetProgress(0.9f);
					return;
				}
				sceneOps.RemoveAt(0);
				action();
				op.Finish();
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			pendingDestroy.Add((target, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (var entry in pendingDestroy.ToArray())
			{
				if (entry.at > Time.time) continue;
				pendingDestroy.Remove(entry);
				DestroyNow(entry.target);
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (target is null || target.destroyed) return;
			if (target is GameObject go)
			{
				var tree = ActiveStates(go);
				foreach (var (g, active) in tree)
				{
					if (!active) continue;
					foreach (var c in g.components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && mb.isEnabled && !mb.destroyed) Notify(mb, false);
					}
				}
				foreach (var (g, _) in tree)
				{
					foreach (var c in g.components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
					}
				}
				var t = go.transform;
				if (t.parentRef != null) t.parentRef.children.Remove(t);
				else go.MoveToScene(null);
				t.parentRef = null;
				foreach (var (g, _) in tree)
				{
					foreach (var c in g.components) Forget(c);
					g.destroyed = true;
					objects.RemoveAll(x => ReferenceEquals(x, g));
				}
			}
			else if (target is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				if (comp is MonoBehaviour mb && mb.awoken)
				{
					if (mb.isEnabled && mb.gameObject.activeInHierarchy) Notify(mb, false);
					Messages.Call(mb, "OnDestroy");
				}
				comp.gameObject.components.Remove(comp);
				Forget(comp);
			}
			else
			{
				target.destroyed = true;
			}
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				behaviours.RemoveAll(x => ReferenceEquals(x, mb));
			}
		}
	}
}
