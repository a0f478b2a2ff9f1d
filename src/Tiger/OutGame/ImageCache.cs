using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using UniRx;

namespace Tiger.OutGame {
	/// <summary>
	/// Sprite cache keyed by "bundle/asset"; the static accessors all go through the instance set
	/// in Start, so they need that Start to have run first.
	/// </summary>
	public class ImageCache : MonoBehaviour {
		public static ImageCache current;

		public ReactiveDictionary<string, Sprite> collection = new ReactiveDictionary<string, Sprite>();
		public int count;

		/// <summary>
		/// Count mirrors the dictionary size on every add and remove.
		/// </summary>
		void Start()		
		{
			current = this;
			collection.ObserveAdd().Subscribe(x => {
				this.count = current.collection.Count;
			});
			collection.ObserveRemove().Subscribe(x => {
				this.count = current.collection.Count;
			});
		}

		public static void Clear() {
			current.collection.Clear();
		}

		public static bool Remove(string bundleName, string assetName) {
			string key = CombinePath(bundleName, assetName);
			return current.collection.Remove(key);
		}

		public static bool Remove(uint res_id) {
			if (res_id == 0)
				return false;
			var entry = DBaccessor.DB.Instance.ResourceFiles [res_id];
			return Remove(entry.assetBundleName, entry.fileName);
		}

		/// <summary>
		/// Returns an empty disposable when the sprite is cached by the time it is asked for (a bundle
		/// already in memory gives it at once); otherwise the image is
		/// filled in when the matching key is later added, and the subscription ends with the
		/// image's GameObject.
		/// </summary>
		public static System.IDisposable SubscribeToImage(Image image, string bundleName, string assetName, bool isEnabled = false) {
			if (!image)
				throw new System.NullReferenceException("image が見つかりません: " + CombinePath(bundleName, assetName));		
			// The image stays hidden until a sprite arrives unless isEnabled is set.
			image.enabled = isEnabled;
			Sprite sprite;
			if (current.TryGetImage(bundleName, assetName, out sprite)) {
				image.enabled = true;
				image.sprite = sprite;
				return Disposable.Empty;	// already loaded
			} else {
				// load and subscribe
				string key = CombinePath(bundleName, assetName);
				return current.collection.ObserveAdd().Subscribe(x => {
					if (image != null && x.Key == key) {
						image.enabled = true;
						image.sprite = x.Value;
					}
				}).AddTo(image);
			}
		}

		/// <summary>
		/// An id of 0 hides the image and loads nothing.
		/// </summary>
		public static System.IDisposable SubscribeToImage(Image image, uint res_id, bool isEnabled = false) {
			if (res_id == 0) {
				if (image)
					image.enabled = false;
				return Disposable.Empty;				// ignore
			}
			var entry = DBaccessor.DB.Instance.ResourceFiles[res_id];
			// Rows lacking a bundle or file name are logged and skipped rather than loaded.
			if (string.IsNullOrEmpty(entry.assetBundleName) || string.IsNullOrEmpty(entry.fileName)) {
				Debug.LogErrorFormat("リソースが見つかりません: {0}, {1}, {2}", res_id, entry.assetBundleName, entry.fileName);
				return Disposable.Empty;
			}
			return SubscribeToImage(image, entry.assetBundleName, entry.fileName, isEnabled);
		}

		public static string CombinePath(string bundleName, string assetName) {
			return bundleName + "/" + assetName;
		}

		/// <summary>
		/// Empty bundle or asset names report true with a null sprite, so callers treat them as
		/// loaded-with-nothing instead of waiting.
		/// </summary>
		public bool TryGetImage(string bundleName, string assetName, out Sprite sprite) {
			if (string.IsNullOrEmpty (bundleName) || string.IsNullOrEmpty (assetName)) {
				sprite = null;
				return true;			// do nothing
			}
			string key = CombinePath(bundleName, assetName);
			// A cache miss starts a load each call; repeated misses for the same key before it
			// lands start several loads. A bundle already in memory adds the sprite at once, so
			// the check below finds it.
			if (!this.collection.ContainsKey(key))
				StartCoroutine(LoadImage(bundleName, assetName));
			if (this.collection.ContainsKey(key)) {
				sprite = collection[key];
				return true;			// already loaded
			}
			sprite = null;
			return false;
		}

		IEnumerator LoadImage(string bundleName, string assetName) {
			var key = CombinePath(bundleName, assetName);
			if (!string.IsNullOrEmpty(bundleName) && !string.IsNullOrEmpty(assetName)) {
				var error = string.Empty;
				// A bundle already in memory is read at once; otherwise the load goes through the
				// async request.
				var loaded = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error);
				if (loaded != null && string.IsNullOrEmpty(error)) {
					var asset = loaded.m_AssetBundle.LoadAsset<Sprite> (assetName);
					// A missing sprite adds no entry, so subscribers waiting on that key are never
					// called.
					if (asset == null)
						yield break;
					this.collection [key] = asset;
				} else {
					var req = AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(Sprite));
					if (req != null) {
						yield return req;
						var sprite = req.GetAsset<Sprite>();
						if (sprite == null)
							yield break;
						this.collection[key] = sprite;
					}
				}
			}
		}

	}
}
