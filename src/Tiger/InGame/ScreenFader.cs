/*
 * Play starts the fade at the given colour's alpha. Update then moves the alpha toward the target
 * by elapsed over duration, clamped to 1. The fade stops when it reaches the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
	// Fades a full-screen image from its colour to a target alpha over a given time.
	public class ScreenFader : MonoBehaviour
	{
		[SerializeField]
		private Image image;

		private Color color;
		private float fromAlpha;
		private float toAlpha;
		private float duration;
		private float elapsed;
		private bool running;

		public void Play(float toAlpha, float second, Color color)
		{
			this.color = color;
			this.fromAlpha = color.a;
			this.toAlpha = toAlpha;
			this.duration = second;
			this.elapsed = 0f;
			this.running = true;
			// A time of zero or less sets the target alpha at once; otherwise the start alpha is
			// applied right away. For example, a fade from 0 to 1 over 0.5 s shows alpha 0.5 after
			// 0.25 s.
			Apply(second <= 0f ? 1f : 0f);
		}

		public bool IsRunning()
		{
			return running;
		}

		public float GetToAlpha()
		{
			return toAlpha;
		}

		void Update()
		{
			if (!running) return;
			elapsed += Time.deltaTime;
			Apply(duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration));
		}

		private void Apply(float rate)
		{
			color.a = Mathf.Lerp(fromAlpha, toAlpha, rate);
			if (image != null) image.color = color;
			// Reaching rate 1 ends the fade, and Update does nothing until the next Play.
			if (rate >= 1f) running = false;
		}
	}
}
