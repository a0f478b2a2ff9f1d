// Stand-in for RogoDigital LipSync (LipSync, LipSyncData, EyeController): holders that keep their
// settings; a LipSync plays from Play until Stop and moves no face.
using UnityEngine;

namespace RogoDigital.Lipsync
{
	public class LipSyncData : UnityEngine.Object
	{
	}

	public class LipSync : MonoBehaviour
	{
		public enum AnimationTimingMode
		{
			CustomTimer
		}

		public AudioSource audioSource;
		public Animator gesturesAnimator;
		public bool loop;
		public AnimationTimingMode animationTimingMode;

		LipSyncData data;

		public bool IsPlaying { get; private set; }

		public void Play(LipSyncData data)
		{
			this.data = data;
			IsPlaying = true;
		}

		public void Stop(bool stopAudio)
		{
			IsPlaying = false;
		}
	}
}

namespace RogoDigital
{
	public class EyeController : MonoBehaviour
	{
	}
}
