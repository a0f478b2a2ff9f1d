// Stand-in for UnityEngine.Playables: an Animator's graph, which holds no playables here.
namespace UnityEngine.Playables
{
	public struct Playable
	{
		public double GetTime()
		{
			return 0d;
		}
	}

	public struct PlayableGraph
	{
		public int GetRootPlayableCount()
		{
			return 0;
		}

		public Playable GetRootPlayable(int index)
		{
			throw new System.ArgumentOutOfRangeException(nameof(index));
		}
	}
}
