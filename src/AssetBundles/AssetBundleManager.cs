using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using brivovio;
using DBaccessor;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle, int referencedCount)
		{
			m_AssetBundle = assetBundle;
			m_ReferencedCount = referencedCount;
		}
	}

	/// <summary>
	/// Loads asset bundles and the assets in them. A bundle is taken from the download cache
	/// (persistentDataPath/AssetBundles) while that copy is the latest, else fetched from
	/// BaseDownloadingURL into the cache, else, with no server set, from StreamingAssets/AssetBundles.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		public enum ManifestType
		{
			NONE,
			Local,
			Web,
		}

		/// <summary>
		/// Web fetches the bundle index from the server first; Local uses the one on disk; NONE uses none.
		/// </summary>
		public class LoadManifestOperation : AssetBundleLoadOperation
		{
			DownloadFromUnityWebOperationSave _download;
			bool _done;

			public LoadManifestOperation(ManifestType type)
			{
				if (type == ManifestType.NONE) {
					s_Index = null;
					_done = true;
				} else if (type == ManifestType.Web) {
					_download = AssetBundleIndex.Download(Application.persistentDataPath, IndexFileName);
				}
			}

			public override bool Update()
			{
				if (_done) {
					return false;
				}
				if (_download != null && _download.Update()) {
					return true;
				}
				s_Index = AssetBundleIndex.LoadFromFile(Application.persistentDataPath, IndexFileName);
				_done = true;
				return false;
			}
		}

		const string IndexFileName = "assetbundle.index";
		const string CryptoKey = "ASSETBUNDLE_KEY_PLACEHOLDER";
		const string CryptoPass = "ASSETBUNDLE_PASS_PLACEHOLDER";
		const int MaxRetry = 2;

		public static TBCryptoAES Decrypt = new TBCryptoAES(CryptoKey, CryptoPass);

		public static AssetBundleManager Instance { get; private set; }

		public static string BaseDownloadingURL { get; private set; } = string.Empty;

		static AssetBundleIndex s_Index;
		static Dictionary<string, LoadedAssetBundle> s_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static Dictionary<string, DownloadFromUnityWebOperationSave> s_Downloading = new Dictionary<string, DownloadFromUnityWebOperationSave>();
		static Dictionary<string, int> s_WaitingUsers = new Dictionary<string, int>();
		static Dictionary<string, int> s_Retries = new Dictionary<string, int>();
		static Dictionary<string, string> s_Errors = new Dictionary<string, string>();

		public static int LoadOperationCount
		{
			get { return s_Downloading.Count; }
		}

		public static float Progress
		{
			get { return s_Downloading.Count > 0 ? s_Downloading.Values.First().progress : 0f; }
		}

		/// <summary>
		/// True while a failed download is being fetched again.
		/// </summary>
		public static bool IsRetry
		{
			get { return s_Retries.Count > 0; }
		}

		void Awake()
		{
			if (Instance != null) {
				Destroy(this);
				return;
			}
			Instance = this;
		}

		/// <summary>
		/// What the manager loaded and learned goes with it.
		/// </summary>
		void OnDestroy()
		{
			if (Instance != this) {
				return;
			}
			UnloadAll();
			s_Downloading.Clear();
			s_WaitingUsers.Clear();
			s_Retries.Clear();
			s_Errors.Clear();
			s_Index = null;
			BaseDownloadingURL = string.Empty;
			Instance = null;
		}

		void Update()
		{
			UpdateDownloads();
		}

		public static void SetSourceAssetBundleURL(string url, string version)
		{
			BaseDownloadingURL = url.TrimEnd('/') + "/" + (string.IsNullOrEmpty(version) ? "" : version + "/");
		}

		public static LoadManifestOperation Initialize(ManifestType type)
		{
			return new LoadManifestOperation(type);
		}

		static string CachePath(string assetBundleName)
		{
			return Path.Combine(Application.persistentDataPath, "AssetBundles", assetBundleName);
		}

		public static bool IsLatest(string assetBundleName, AssetBundleIndex index)
		{
			return index.IsLatest(assetBundleName, CachePath(assetBundleName));
		}

		/// <summary>
		/// The cached copy is the latest the loaded index lists; with no index, any cached copy is.
		/// </summary>
		public static bool IsDownloadedLatest(string assetBundleName)
		{
			return (s_Index != null) ? IsLatest(assetBundleName, s_Index) : File.Exists(CachePath(assetBundleName));
		}

		/// <summary>
		/// A resource is stored AES-encrypted and deflated when its file name ends in ".enc".
		/// </summary>
		public static bool IsEncrypt(uint resId)
		{
			return DB.Instance.ResourceFiles.get_fileName(resId).EndsWith(".enc", StringComparison.Ordinal);
		}

		/// <summary>
		/// Starts loading a bundle, or counts one more user of a loaded one. The manifest type and the
		/// flag are not needed here: every bundle is looked up the same way.
		/// </summary>
		public static void LoadAssetBundle(string assetBundleName, ManifestType type = ManifestType.NONE, bool flag = false)
		{
			LoadedAssetBundle loaded;
			if (s_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded)) {
				loaded.m_ReferencedCount++;
				return;
			}
			if (s_Downloading.ContainsKey(assetBundleName)) {
				s_WaitingUsers[assetBundleName]++;
				return;
			}
			s_Errors.Remove(assetBundleName);
			if (IsDownloadedLatest(assetBundleName)) {
				AddLoaded(assetBundleName, AssetBundle.LoadFromFile(CachePath(assetBundleName)), 1);
				return;
			}
			if (BaseDownloadingURL != string.Empty) {
				s_Downloading[assetBundleName] = StartDownload(assetBundleName);
				s_WaitingUsers[assetBundleName] = 1;
				return;
			}
			string builtIn = Path.Combine(Application.streamingAssetsPath, "AssetBundles", assetBundleName);
			if (File.Exists(builtIn)) {
				AddLoaded(assetBundleName, AssetBundle.LoadFromFile(builtIn), 1);
				return;
			}
			s_Errors[assetBundleName] = "No asset bundle " + assetBundleName;
		}

		static DownloadFromUnityWebOperationSave StartDownload(string assetBundleName)
		{
			return new DownloadFromUnityWebOperationSave(assetBundleName, BaseDownloadingURL + assetBundleName, CachePath(assetBundleName), true);
		}

		static void AddLoaded(string assetBundleName, AssetBundle bundle, int users)
		{
			if (bundle == null) {
				s_Errors[assetBundleName] = "Not an asset bundle: " + assetBundleName;
				return;
			}
			s_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle, users);
		}

		static void UpdateDownloads()
		{
			foreach (var pair in s_Downloading.ToList()) {
				DownloadFromUnityWebOperationSave op = pair.Value;
				if (op.Update()) {
					continue;
				}
				s_Downloading.Remove(pair.Key);
				int retries;
				s_Retries.TryGetValue(pair.Key, out retries);
				if (op.exception != null && retries < MaxRetry) {
					s_Retries[pair.Key] = retries + 1;
					s_Downloading[pair.Key] = StartDownload(pair.Key);
					continue;
				}
				s_Retries.Remove(pair.Key);
				if (op.exception != null) {
					s_Errors[pair.Key] = op.exception.Message;
				} else {
					AddLoaded(pair.Key, op.assetBundle, s_WaitingUsers[pair.Key]);
				}
				s_WaitingUsers.Remove(pair.Key);
			}
		}

		/// <summary>
		/// The loaded bundle, or null while it loads or after an error (then given in error).
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			UpdateDownloads();
			if (s_Errors.TryGetValue(assetBundleName, out error)) {
				return null;
			}
			LoadedAssetBundle loaded;
			s_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded);
			return loaded;
		}

		/// <summary>
		/// Null when ResourceFiles has no such resource.
		/// </summary>
		public static LoadAssetOperation LoadAssetAsync(uint resId, Type type)
		{
			ResourceFiles_accessor files = DB.Instance.ResourceFiles;
			if (!files.HasUIDRecord(resId)) {
				return null;
			}
			return LoadAssetAsync(files.get_assetBundleName(resId), files.get_fileName(resId), type);
		}

		/// <summary>
		/// Each call counts one user of the bundle until UnloadAssetBundle. The two flags are not
		/// needed here.
		/// </summary>
		public static LoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, bool flag1 = false, bool flag2 = false)
		{
			LoadAssetBundle(assetBundleName);
			return new LoadAssetOperation(assetBundleName, assetName, type);
		}

		public static LoadLevelOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
		{
			return new LoadLevelOperation(levelName, isAdditive);
		}

		public static void UnloadAssetBundle(uint resId)
		{
			UnloadAssetBundle(DB.Instance.ResourceFiles.get_assetBundleName(resId));
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle loaded;
			if (!s_LoadedAssetBundles.TryGetValue(assetBundleName, out loaded)) {
				return;
			}
			if (--loaded.m_ReferencedCount <= 0) {
				loaded.m_AssetBundle.Unload(false);
				s_LoadedAssetBundles.Remove(assetBundleName);
			}
		}

		public static void UnloadAll()
		{
			foreach (LoadedAssetBundle loaded in s_LoadedAssetBundles.Values) {
				loaded.m_AssetBundle.Unload(false);
			}
			s_LoadedAssetBundles.Clear();
		}

		/// <summary>
		/// Deletes every downloaded bundle.
		/// </summary>
		public static void CleanCache()
		{
			string folder = Path.Combine(Application.persistentDataPath, "AssetBundles");
			if (Directory.Exists(folder)) {
				Directory.Delete(folder, true);
			}
		}
	}
}
