using System.Collections;

namespace AssetBundles
{
	/// <summary>
	/// A load that a coroutine can yield on; it is done once IsDone is true.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return Update();
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Moves the load on; true while it is still running.
		/// </summary>
		public abstract bool Update();

		public bool IsDone()
		{
			return !Update();
		}
	}
}
