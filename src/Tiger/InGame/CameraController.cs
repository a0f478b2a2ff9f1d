using UnityEngine;

namespace Tiger.InGame
{
	/// <summary>
	/// Drives a team's camera through the field's camera animator: frame-in, moving to a tank's
	/// location, shaking, and coming home.
	/// </summary>
	public class CameraController : MonoBehaviour
	{
		public enum LocationMove
		{
			Default,
			OnPreCrash,
			OnCrash,
		}

		private static readonly int LocationHash = Animator.StringToHash("Location");
		private static readonly int HomeHash = Animator.StringToHash("Home");
		private static readonly int ShakeSmallHash = Animator.StringToHash("ShakeS");
		private static readonly int ShakeLargeHash = Animator.StringToHash("ShakeL");

		private Animator animator;
		private int locatedIndex = -1;

		public void Initialize(Camera camera, Animator animator, RuntimeAnimatorController animatorOrigin)
		{
			this.animator = animator;
			if (null != animator && null != animatorOrigin)
			{
				animator.runtimeAnimatorController = animatorOrigin;
			}
			locatedIndex = -1;
		}

		public void PlayFrameIn()
		{
			locatedIndex = -1;
			if (null != animator) { animator.Play("FrameIn"); }
		}

		// The index of the tank location the camera stands at, -1 at home.
		public int GetLocatorIndexFraction()
		{
			return locatedIndex;
		}

		public void MoveToLocation(int index, LocationMove move)
		{
			locatedIndex = index;
			if (null == animator) { return; }
			animator.SetInteger(LocationHash, index);
			animator.SetTrigger(move.ToString());
		}

		public void ReturnToHome()
		{
			locatedIndex = -1;
			if (null != animator) { animator.SetTrigger(HomeHash); }
		}

		public void Shake(bool isLarge)
		{
			if (null != animator) { animator.SetTrigger(isLarge ? ShakeLargeHash : ShakeSmallHash); }
		}

		// Lets go of the animator before the view goes away.
		public void Cleanup()
		{
			animator = null;
			locatedIndex = -1;
		}

		public void Pause()
		{
			if (null != animator) { animator.speed = 0f; }
		}

		public void Resume()
		{
			if (null != animator) { animator.speed = 1f; }
		}
	}
}
