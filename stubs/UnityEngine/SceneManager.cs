// Stand-in for UnityEngine.SceneManagement: scenes by name; the engine has no scene files, so a scene loads empty
// but for the roots SceneHost holds for it.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		internal string name;
		internal bool loaded;
		internal readonly List<GameObject> roots = new List<GameObject>();
		internal SceneData(string name) { this.name = name; }
	}

	public struct Scene
	{
		readonly SceneData data;

		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data?.name; } }
		public string path { get { return data == null ? "" : "Assets/Scenes/" + data.name + ".unity"; } }
		public bool isLoaded { get { return data != null && data.loaded; } }
		public bool isDirty { get { return false; } }
		public int rootCount { get { return data == null ? 0 : data.roots.Count; } }

		public bool IsValid() { return data != null && data.loaded; }

		public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }

		internal SceneData Data { get { return data; } }
	}

	public static class SceneManager
	{
		static readonly List<SceneData> loadedScenes = new List<SceneData>();
		static SceneData active;
		static SceneData dontDestroy;

		static SceneManager() { Reset(); }

		// What is loaded after a reset: one unnamed scene, as in a fresh player before its first scene.
		internal static void Reset()
		{
			loadedScenes.Clear();
			active = new SceneData("") { loaded = true };
			loadedScenes.Add(active);
			dontDestroy = new SceneData("DontDestroyOnLoad") { loaded = true };
		}

		internal static SceneData ActiveSceneData { get { return active; } }

		internal static SceneData DontDestroyScene { get { return dontDestroy; } }

		internal static IEnumerable<SceneData> AllScenes()
		{
			foreach (var s in loadedScenes) yield return s;
			yield return dontDestroy;
		}

		public static int sceneCount { get { return loadedScenes.Count; } }

		public static Scene GetActiveScene() { return new Scene(active); }

		public static Scene GetSceneAt(int index) { return new Scene(loadedScenes[index]); }

		public static Scene GetSceneByName(string name)
		{
			foreach (var s in loadedScenes)
			{
				if (s.name == name) return new Scene(s);
			}
			return new Scene(null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		/// <summary>
		/// Any name loads, as an empty scene, whereas Unity returns null and logs an error for a
		/// scene not in the build settings.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			EngineLoop.QueueSceneOperation(op, () => Load(sceneName, mode, false));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData data = GetSceneByName(sceneName).Data;
			if (data == null || loadedScenes.Count == 1) return null;
			var op = new AsyncOperation();
			EngineLoop.QueueSceneOperation(op, () => Unload(data));
			return op;
		}

		// keepRoots: the first scene of the boot takes in what was made before it.
		internal static void Load(string sceneName, LoadSceneMode mode, bool keepRoots)
		{
			var scene = new SceneData(sceneName);
			if (mode == LoadSceneMode.Single)
			{
				foreach (var old in loadedScenes.ToArray())
				{
					if (keepRoots)
					{
						foreach (var go in old.roots.ToArray()) go.MoveToScene(scene);
					}
					else
					{
						foreach (var go in old.roots.ToArray()) EngineLoop.DestroyNow(go);
					}
					old.loaded = false;
				}
				loadedScenes.Clear();
				loadedScenes.Add(scene);
				active = scene;
			}
			else
			{
				loadedScenes.Add(scene);
			}
			scene.loaded = true;
			SceneHost.SceneLoaded(scene);
		}

		static void Unload(SceneData scene)
		{
			foreach (var go in scene.roots.ToArray()) EngineLoop.DestroyNow(go);
			scene.loaded = false;
			loadedScenes.Remove(scene);
			if (active == scene) active = loadedScenes[0];
		}
	}
}
