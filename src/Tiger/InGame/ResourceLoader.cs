/*
 * ResourceOperation tracks one asynchronous asset load by uid. ResourceLoader<T> keeps one
 * operation per uid. The loader is used in a set order: a subclass requests uids through
 * MightRequest, LoadAsync starts every request, and the caller polls IsLoaded or LoadedCount.
 * CreateEntity then builds T from the loaded assets through GetEntity. Unload releases the asset
 * bundles, empties the requests, returns to the Unload state and calls the subclass's Clear.
 */
using System.Collections.Generic;
using AssetBundles;

namespace Tiger.InGame
{
	/// <summary>
	/// One asset asked for by uid through the asset bundles.
	/// </summary>
	public class ResourceOperation
	{
		private System.Type type;
		private uint uid;
		private LoadAssetOperation operation;
		private bool isRequested;

		public ResourceOperation(System.Type type)
		{
			this.type = type;
		}

		public void Load(uint uid)
		{
			this.uid = uid;
			isRequested = true;
			operation = AssetBundleManager.LoadAssetAsync(uid, type);
		}

		// An asset the tables do not know is done at once, with no asset.
		public bool IsDone
		{
			// Before Load, or after Unload, the operation is never done, because isRequested is
			// false.
			get { return isRequested && (null == operation || operation.IsDone()); }
		}

		public T GetEntity<T>() where T : UnityEngine.Object
		{
			return null == operation ? null : operation.GetAsset<T>();
		}

		public void Unload()
		{
			if (null != operation)
			{
				// The bundle is released only when a load operation was actually made.
				AssetBundleManager.UnloadAssetBundle(uid);
				operation = null;
			}
			isRequested = false;
		}
	}

	/// <summary>
	/// Loads the assets a subclass asks for by uid, then builds its entity from them. Loading is
	/// polled: the counts move on as they are read.
	/// </summary>
	public abstract class ResourceLoader<T>
	{
		public const uint Nil = 0;

		private enum State
		{
			Unload,
			Loading,
			Loaded,
		}

		private State state = State.Unload;
		private int doneCount;

		protected Dictionary<uint, ResourceOperation> requests = new Dictionary<uint, ResourceOperation>();

		protected int loadedCount
		{
			get
			{
				// The count is rebuilt only while loading; once Loaded the last count is returned,
				// and after Unload it stays 0.
				if (State.Loading == state)
				{
					doneCount = 0;
					foreach (ResourceOperation operation in requests.Values)
					{
						if (operation.IsDone) { ++doneCount; }
					}
					// With no requests the first read moves straight to Loaded, because 0 >= 0.
					if (doneCount >= requests.Count) { state = State.Loaded; }
				}
				return doneCount;
			}
		}

		public bool IsUnload
		{
			get { return State.Unload == state; }
		}

		public bool IsLoading
		{
			// For example, with three requests and two done, IsLoading is true and LoadedCount is
			// 2.
			get { return State.Loading == state && loadedCount < requests.Count; }
		}

		public bool IsLoaded
		{
			// The Unload state is never loaded, even with no requests.
			get { return State.Unload != state && loadedCount >= requests.Count; }
		}

		public virtual int RequestCount
		{
			get { return requests.Count; }
		}

		public virtual int LoadedCount
		{
			get { return loadedCount; }
		}

		public virtual void LoadAsync()
		{
			// Loading starts only from Unload, so every request must be made before this call; a
			// second call is ignored until Unload.
			if (!IsUnload)
			{
				return;
			}
			state = State.Loading;
			doneCount = 0;
			foreach (KeyValuePair<uint, ResourceOperation> request in requests)
			{
				request.Value.Load(request.Key);
			}
		}

		public void Unload()
		{
			foreach (ResourceOperation operation in requests.Values)
			{
				operation.Unload();
			}
			requests.Clear();
			doneCount = 0;
			state = State.Unload;
			// Clear runs last, after every operation has been released.
			Clear();
		}

		public abstract T CreateEntity();

		protected abstract void Clear();

		protected void MightRequest<TAsset>(uint uid) where TAsset : UnityEngine.Object
		{
			// Uid 0 is never requested; a repeated uid keeps the asset type of its first request.
			if (Nil == uid || requests.ContainsKey(uid))
			{
				return;
			}
			requests.Add(uid, new ResourceOperation(typeof(TAsset)));
		}

		protected TAsset GetEntity<TAsset>(uint uid) where TAsset : UnityEngine.Object
		{
			ResourceOperation operation;
			// An unknown uid gives null.
			return requests.TryGetValue(uid, out operation) ? operation.GetEntity<TAsset>() : null;
		}
	}
}
