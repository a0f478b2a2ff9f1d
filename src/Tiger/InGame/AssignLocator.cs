using UnityEngine;

namespace Tiger.InGame
{
	// The field's tank positions, one transform per team slot.
	public class AssignLocator : MonoBehaviour
	{
		[SerializeField]
		private Transform[] positions;

		public Transform[] Positions
		{
			get { return positions; }
		}
	}
}
