using UnityEngine;
using UniRx;

namespace Tiger.OutGame
{
	/// <summary>
	/// One timed animation of a screen element. Seek is the normalized time (0 to 1); group names the
	/// set it belongs to, which a CompositeAnimatorGroup plays as its fade-in or fade-out.
	/// </summary>
	public class CompositeAnimator : MonoBehaviour
	{
		public enum Style
		{
			Once,
			Loop,
		}

		public string group;
		public Style style = Style.Once;
		public float duration = 1.0f;
		public float speed = 1.0f;
		public BoolReactiveProperty isPlaying = new BoolReactiveProperty();

		float seek;
		bool paused;

		public float Seek
		{
			get { return seek; }
			set { seek = Mathf.Clamp01(value); }
		}

		public bool IsPlaying()
		{
			return isPlaying.Value;
		}

		public void Play()
		{
			paused = false;
			if (seek >= 1.0f && style == Style.Once)
			{
				isPlaying.Value = false;
				return;
			}
			isPlaying.Value = true;
		}

		public void Replay()
		{
			seek = 0.0f;
			Play();
		}

		public void Stop()
		{
			isPlaying.Value = false;
		}

		public void Pause(bool pause)
		{
			paused = pause;
		}

		// Puts the element back at the start of its animation without playing it.
		public void Mark()
		{
			seek = 0.0f;
			isPlaying.Value = false;
		}

		void Update()
		{
			if (!isPlaying.Value || paused) return;
			seek += duration > 0.0f ? Time.deltaTime * speed / duration : 1.0f;
			if (seek < 1.0f) return;
			if (style == Style.Loop)
			{
				seek -= (int)seek;
				return;
			}
			seek = 1.0f;
			isPlaying.Value = false;
		}
	}
}
