using System;

namespace AssetBundles
{
	/// <summary>
	/// Loads one asset from a bundle once the bundle is loaded.
	/// </summary>
	public class LoadAssetOperation : AssetBundleLoadOperation
	{
		string _assetBundleName;
		string _assetName;
		Type _type;
		UnityEngine.Object _asset;
		bool _done;

		public LoadAssetOperation(string assetBundleName, string assetName, Type type)
		{
			_assetBundleName = assetBundleName;
			_assetName = assetName;
			_type = type;
		}

		public override bool Update()
		{
			if (_done) {
				return false;
			}
			string err;
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(_assetBundleName, out err);
			if (bundle != null) {
				_asset = bundle.m_AssetBundle.LoadAsset(_assetName, _type);
				_done = true;
			} else if (err != null) {
				_done = true;
			}
			return !_done;
		}

		/// <summary>
		/// The loaded asset, or null while loading, on an error or when the bundle has no such asset.
		/// </summary>
		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return _asset as T;
		}
	}

	/// <summary>
	/// Loads a scene. Scenes are had by name from the engine, so the scene's bundle is not needed.
	/// </summary>
	public class LoadLevelOperation : AssetBundleLoadOperation
	{
		UnityEngine.AsyncOperation _request;

		public LoadLevelOperation(string levelName, bool isAdditive)
		{
			_request = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName, isAdditive ? UnityEngine.SceneManagement.LoadSceneMode.Additive : UnityEngine.SceneManagement.LoadSceneMode.Single);
		}

		public override bool Update()
		{
			return !_request.isDone;
		}
	}
}
