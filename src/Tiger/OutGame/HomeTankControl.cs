/*
 * Spins the head object one degree about its local Y axis each frame.
 */
using UnityEngine;

namespace Tiger.OutGame
{
	public class HomeTankControl : MonoBehaviour
	{
		public GameObject head;

		void LateUpdate()
		{
			if (head)
				head.transform.Rotate (0, 1, 0);
		}
	}
}
