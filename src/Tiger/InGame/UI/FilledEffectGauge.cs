/*
 * A gauge whose effect animator is active only when the gauge is full, the effect is not disabled
 * and the gauge is not paused. Rate, visibility and disable changes re-evaluate this, while a
 * pause change only pauses or resumes the animator.
 */
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class FilledEffectGauge : Gauge
	{
		[SerializeField]
		private CompositeAnimator _animator = null;

		private bool _isPlayable;
		private bool _isDisableEffect;

		protected override void Start()
		{
			base.Start();
		}

		public void SetDisableEffect(bool isDisable)
		{
			if (isDisable != _isDisableEffect)
			{
				_isDisableEffect = isDisable;
				UpdateObjectStatus();
			}
		}

		public override void SetRate(float rate)
		{
			base.SetRate(rate);
			// Fullness is tested on the raw rate, so 1.2 counts as full even though the fill is
			// clamped to 1.
			_isPlayable = (1f <= rate);
			UpdateObjectStatus();
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			base.OnChangedVisible(isVisible);
			UpdateObjectStatus();
		}

		protected override void OnChangedPause(bool isPause)
		{
			base.OnChangedPause (isPause);
			if (null != _animator) {
				_animator.Pause (isPause);
			}
		}

		/// <summary>
		/// Evaluates to "game object status" to control activation.
		/// </summary>
		protected void UpdateObjectStatus()
		{
			if (null != _animator)
			{
				_animator.gameObject.SetActive(_isPlayable && false == _isDisableEffect && false == IsPause());
			}
		}

	}
}
