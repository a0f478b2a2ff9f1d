using UnityEngine;
using UnityEngine.UI;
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
		// Seconds the element waits after Play before it moves.
		public float delay;
		// Deactivates the element when its animation ends.
		public bool hideOnStop;

		// What the animation drives, from the start (seek 0) to the end (seek 1).
		public bool usePosition;
		public Vector3 positionFrom;
		public Vector3 positionTo;
		public bool useRotation;
		// Roll about the z axis, in degrees.
		public float rotationFrom;
		public float rotationTo;
		public bool useAlpha;
		public float alphaFrom;
		public float alphaTo = 1.0f;
		public bool useColor;
		public Color colorFrom = Color.white;
		public Color colorTo = Color.white;

		float seek;
		float wait;
		bool paused;

		public bool IsFinishedDelay
		{
			get { return wait <= 0.0f; }
		}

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
			enabled = true;
		}

		public void Replay()
		{
			seek = 0.0f;
			wait = delay;
			Apply();
			Play();
		}

		public void Stop()
		{
			wait = 0.0f;
			Apply();
			isPlaying.Value = false;
			if (hideOnStop)
			{
				gameObject.SetActive(false);
			}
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
			if (wait > 0.0f)
			{
				wait -= Time.deltaTime * speed;
				return;
			}
			seek += duration > 0.0f ? Time.deltaTime * speed / duration : 1.0f;
			if (seek < 1.0f)
			{
				Apply();
				return;
			}
			if (style == Style.Loop)
			{
				seek -= (int)seek;
				Apply();
				return;
			}
			seek = 1.0f;
			Stop();
			// Callers read an enabled animator as one still playing.
			enabled = false;
		}

		void Apply()
		{
			if (usePosition) transform.localPosition = Vector3.Lerp(positionFrom, positionTo, seek);
			if (useRotation) transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(rotationFrom, rotationTo, seek));
			if (!useAlpha && !useColor) return;
			var graphic = GetComponent<Graphic>();
			if (graphic == null) return;
			var color = useColor ? Color.Lerp(colorFrom, colorTo, seek) : graphic.color;
			if (useAlpha) color.a = Mathf.Lerp(alphaFrom, alphaTo, seek);
			graphic.color = color;
		}
	}
}
