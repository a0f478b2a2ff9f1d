// Stand-in for Cinema Director's Cutscene: a timeline that runs from 0 to Duration on the
// engine's clock and raises its started, paused and finished events. Its track groups are the
// TrackGroup components below it; nothing is animated.
using UnityEngine;

namespace CinemaDirector
{
	public class Cutscene : MonoBehaviour
	{
		public enum CutsceneState
		{
			Inactive,
			Playing,
			Paused
		}

		public event CutsceneHandler CutsceneStarted;
		public event CutsceneHandler CutsceneFinished;
		public event CutsceneHandler CutscenePaused;

		[SerializeField]
		float duration = 30f;
		float runningTime;
		CutsceneState state = CutsceneState.Inactive;

		public float Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		public float RunningTime
		{
			get { return runningTime; }
		}

		public CutsceneState State
		{
			get { return state; }
		}

		public void Play()
		{
			if (state == CutsceneState.Playing)
				return;
			if (state == CutsceneState.Paused)
			{
				state = CutsceneState.Playing;
				return;
			}
			runningTime = 0f;
			state = CutsceneState.Playing;
			if (CutsceneStarted != null)
				CutsceneStarted(this, new CutsceneEventArgs());
		}

		public void Pause()
		{
			if (state != CutsceneState.Playing)
				return;
			state = CutsceneState.Paused;
			if (CutscenePaused != null)
				CutscenePaused(this, new CutsceneEventArgs());
		}

		public void Skip()
		{
			if (state == CutsceneState.Inactive)
				return;
			Finish();
		}

		public void Stop()
		{
			runningTime = 0f;
			state = CutsceneState.Inactive;
		}

		public void SetRunningTime(float time)
		{
			runningTime = Mathf.Clamp(time, 0f, duration);
		}

		// The track groups hold no items to cache, so there is nothing to prepare.
		public void Optimize()
		{
		}

		public TrackGroup[] GetTrackGroups()
		{
			return GetComponentsInChildren<TrackGroup>();
		}

		void Update()
		{
			if (state != CutsceneState.Playing)
				return;
			runningTime += Time.deltaTime;
			if (runningTime >= duration)
				Finish();
		}

		void Finish()
		{
			runningTime = duration;
			state = CutsceneState.Inactive;
			if (CutsceneFinished != null)
				CutsceneFinished(this, new CutsceneEventArgs());
		}
	}
}
