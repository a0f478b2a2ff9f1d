/*
 * Fades a CriAtomSource's volume linearly toward a target over a set time. The caller drives it by
 * passing elapsed seconds to Update. Play records the source and computes a per-second step from
 * the current volume. Update applies that step until time runs out, then Stop snaps to the target
 * and fires the optional callback once, clearing it.
 */
using UnityEngine;

namespace Sound
{
	public class VolumeFader
	{
		public delegate void StopEvent(CriAtomSource source);

		private CriAtomSource controlSource;
		private float volumeTo;
		private float leftSecond;

		private float deltaVolumePerSecond;

		private bool isPlaying;

		private StopEvent onStopCallbackInstant;
		
		public bool IsPlaying { get { return isPlaying; } }
		
		public void Play(CriAtomSource source, float volumeTo, float requiredSecond, StopEvent onStop = null)
		{
			isPlaying = true;
			controlSource = source;
			this.volumeTo = volumeTo;
			leftSecond = requiredSecond;
			onStopCallbackInstant = onStop;
			
			if (0 >= requiredSecond)
			{
				Stop(true);
				return;
			}
			
			// Example: fading from 1.0 to 0.0 over 2 s gives 0.5 per second, so Update(0.1) lowers
			// the volume by 0.05. A zero or negative duration finishes at once through Stop.
			deltaVolumePerSecond = (GetVolume() - volumeTo) / requiredSecond;
		}
		
		public void Stop(bool forceFinish = true)
		{
			leftSecond = 0.0f;
			
			if (forceFinish)
			{
				ApplyVolume(volumeTo);
			}

			if (null != onStopCallbackInstant)
			{
				onStopCallbackInstant(controlSource);
				onStopCallbackInstant = null;
			}

			controlSource = null;

			isPlaying = false;
		}
		
		public void Update(float elapsedSecond)
		{
			if (!isPlaying)
			{
				return;
			}
			
			leftSecond = Mathf.Max(leftSecond - elapsedSecond, 0.0f);
			
			if (0.0f < leftSecond)
			{
				ApplyVolume(GetVolume() - deltaVolumePerSecond * elapsedSecond);
			}
			else
			{
				Stop();
			}
		}
		
		protected void ApplyVolume(float volume)
		{
			if (null == controlSource)
			{
				return;
			}
			
			controlSource.volume = volume;
		}
		
		protected float GetVolume()
		{
			if (null == controlSource)
			{
				return 0.0f;
			}
			
			return controlSource.volume;
		}
	}
}
