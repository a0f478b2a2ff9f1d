using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace AssetBundles
{
	/// <summary>
	/// The server's list of bundles: one line per bundle, "name TAB size TAB md5" (hex).
	/// A bundle is latest when the copy on disk has the listed md5.
	/// </summary>
	public class AssetBundleIndex
	{
		Dictionary<string, KeyValuePair<long, string>> _entries = new Dictionary<string, KeyValuePair<long, string>>();

		public static DownloadFromUnityWebOperationSave Download(string directory, string fileName)
		{
			string url = AssetBundleManager.BaseDownloadingURL + fileName;
			return new DownloadFromUnityWebOperationSave(fileName, url, Path.Combine(directory, fileName), false);
		}

		/// <summary>
		/// A missing file gives an index that lists nothing.
		/// </summary>
		public static AssetBundleIndex LoadFromFile(string directory, string fileName)
		{
			var index = new AssetBundleIndex();
			string path = Path.Combine(directory, fileName);
			if (!File.Exists(path)) {
				return index;
			}
			foreach (string line in File.ReadAllLines(path)) {
				string[] cols = line.Split('\t');
				if (cols.Length == 3) {
					index._entries[cols[0]] = new KeyValuePair<long, string>(long.Parse(cols[1]), cols[2]);
				}
			}
			return index;
		}

		public long GetSize(string assetBundleName)
		{
			KeyValuePair<long, string> entry;
			return _entries.TryGetValue(assetBundleName, out entry) ? entry.Key : 0;
		}

		public bool IsLatest(string assetBundleName, string path)
		{
			KeyValuePair<long, string> entry;
			if (!_entries.TryGetValue(assetBundleName, out entry) || !File.Exists(path)) {
				return false;
			}
			using (var md5 = MD5.Create())
			using (var file = File.OpenRead(path)) {
				return Convert.ToHexString(md5.ComputeHash(file)).Equals(entry.Value, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
