// Stand-in for Cinema Director's TrackGroup and ActorTrackGroup: the groups a cutscene finds
// below it; an actor group keeps the Transform it drives.
using UnityEngine;

namespace CinemaDirector
{
	public class TrackGroup : MonoBehaviour
	{
	}

	public class ActorTrackGroup : TrackGroup
	{
		[SerializeField]
		Transform actor;

		public Transform Actor
		{
			get { return actor; }
			set { actor = value; }
		}
	}
}
