// Stand-in for UnityEngine.Resources and TextAsset: assets read from <assets>/Resources
// (.prefab files as GameObject templates holding the scripts and blank children they name, .png
// files as blank Sprites, other files as TextAssets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] bytes) { data = bytes; }

		public byte[] bytes { get { return data; } }

		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;

		internal ResourceRequest() { }

		public Object asset { get { return loaded; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Reset() { cache.Clear(); }

		static Object Find(string path)
		{
			if (cache.TryGetValue(path, out var hit) && hit) return hit;
			string full = Path.Combine(Application.assetsPath, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string stem = Path.GetFileName(full);
			Object asset = null;
			foreach (var file in Directory.GetFiles(dir, stem + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != stem || Path.GetExtension(file) == ".meta") continue;
				asset = Asset(file, File.ReadAllBytes(file));
				break;
			}
			if (asset != null) cache[path] = asset;
			return asset;
		}

		// A .prefab file loads as a GameObject template, a .png as a Sprite, any other as a TextAsset,
		// named by its stem.
		internal static Object Asset(string file, byte[] content)
		{
			string stem = Path.GetFileNameWithoutExtension(file);
			string extension = Path.GetExtension(file);
			Object asset = extension == ".prefab" ? Prefab(stem, content) : extension == ".png" ? new Sprite() : new TextAsset(content);
			asset.name = stem;
			return asset;
		}

		// A prefab file names the scripts on its root, one type a line, and its blank children, a line
		// "/name" each; an empty file is a blank object.
		static GameObject Prefab(string name, byte[] content)
		{
			var go = new GameObject(name, false);
			EngineLoop.lifecycleSuspended++;
			try
			{
				foreach (var line in Encoding.UTF8.GetString(content).Split('\n'))
				{
					if (line.Trim().Length == 0) continue;
					if (line.StartsWith("/"))
					{
						new GameObject(line.Trim().Substring(1), false).transform.SetParent(go.transform, false);
						continue;
					}
					foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						Type type = assembly.GetType(line.Trim());
						if (type == null) continue;
						SceneHost.Carry(go.AddComponent(type));
						break;
					}
				}
			}
			finally
			{
				EngineLoop.lifecycleSuspended--;
			}
			return go;
		}

		internal static Object OfType(Object asset, Type type)
		{
			if (asset == null || type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		public static Object Load(string path) { return Find(path); }

		public static T Load<T>(string path) where T : Object { return (T)OfType(Find(path), typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest();
			request.loaded = OfType(Find(path), type);
			request.Finish();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}

		// Built-in engine assets (fonts) are plain named objects here.
		public static T GetBuiltinResource<T>(string path) where T : Object
		{
			var asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = Path.GetFileNameWithoutExtension(path);
			return asset;
		}
	}
}
