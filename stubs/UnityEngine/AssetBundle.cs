// Stand-in for UnityEngine.AssetBundle. A bundle here is a zip archive of files named by asset:
// an entry ending in .prefab loads as a GameObject template, one ending in .png as a Sprite and any
// other entry as a TextAsset of its bytes, as Resources reads its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		// Null, with an error logged, when the file is missing or is not a bundle.
		public static AssetBundle LoadFromFile(string path)
		{
			try
			{
				var bundle = new AssetBundle { name = Path.GetFileName(path) };
				using (var zip = ZipFile.OpenRead(path))
				{
					foreach (var entry in zip.Entries)
					{
						using (var data = new MemoryStream())
						using (var s = entry.Open())
						{
							s.CopyTo(data);
							bundle.entries[entry.FullName] = data.ToArray();
						}
					}
				}
				return bundle;
			}
			catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
		}

		// An asset is found by its entry name, with or without the extension.
		public Object LoadAsset(string name, Type type)
		{
			foreach (var entry in entries)
			{
				string stem = Path.GetFileNameWithoutExtension(entry.Key);
				if (!string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase) && !string.Equals(stem, name, StringComparison.OrdinalIgnoreCase)) continue;
				return Resources.OfType(Resources.Asset(entry.Key, entry.Value), type);
			}
			return null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			entries.Clear();
		}
	}
}
