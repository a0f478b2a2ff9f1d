/*
 * Shows a character's bust-up image, tinted white while active or with a configurable gray while
 * overlaid, and plays a damage fade-in on it. Start finds the CompositeAnimator on the image's
 * GameObject whose group matches the damage group's fade-in group name, and keeps it in
 * _bustUpDamageAnimator. Damage and SetOverlay write the current tint into that animator's
 * colorFrom, so the damage effect starts from the tint on screen. Visibility changes enable the
 * image and reapply the tint only when no damage animation is running, so they never overwrite its
 * colors. Pause is forwarded to the animator group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class BustUpControl : UIExtendBehaviour
	{
		[SerializeField]
		protected Image _bustUp;

		[SerializeField]
		protected OutGame.CompositeAnimatorGroup _fadeInAnimatorForDamage;

		[SerializeField]
		protected Color _inactiveOverlayColor = Color.gray;

		protected static readonly Color ActiveOverlayColor = Color.white;

		protected OutGame.CompositeAnimator _bustUpDamageAnimator;

		protected bool _isOverlay;

		//====================================================

		protected void Start()
		{
			// With no damage group the name stays empty, but FindBustUpDamageAnimator still
			// returns the animator when exactly one is attached.
			var damageAnimationGroup = string.Empty;
			if(null != _fadeInAnimatorForDamage)
			{
				damageAnimationGroup = _fadeInAnimatorForDamage.fadeInGroup;
			}

			// The lookup below reads _bustUp.gameObject, so without an image no damage animator is
			// searched for and it stays null.
			if(null == _bustUp)
			{
				return;
			}

			_bustUpDamageAnimator = this.FindBustUpDamageAnimator(damageAnimationGroup);
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			var isPlayingDamageAnimation = false;
			if(null != _bustUpDamageAnimator)
			{
				isPlayingDamageAnimation = _bustUpDamageAnimator.IsPlaying();
			}

			if(null != _bustUp)
			{
				_bustUp.enabled = isVisible;

				// While the damage animation runs it owns the image color, so the overlay tint is
				// applied only once it has stopped.
				if(!isPlayingDamageAnimation)
				{
					_bustUp.color = this.GetOverlayColor();
				}
			}
		}

		protected override void OnChangedPause(bool isPause)
		{
			if(null != _fadeInAnimatorForDamage)
			{
				_fadeInAnimatorForDamage.PauseAll(isPause);
			}
		}


		public void SetBustUp(Sprite bustUp)
		{
			if(null != _bustUp)
			{
				_bustUp.sprite = bustUp;
			}
		}

		public void Damage()
		{
			if(null != _bustUpDamageAnimator)
			{
				// colorFrom is set before FadeIn so the effect starts from the tint shown now,
				// gray or white.
				_bustUpDamageAnimator.colorFrom = this.GetOverlayColor();
			}
			if(null != _fadeInAnimatorForDamage)
			{
				_fadeInAnimatorForDamage.FadeIn();
			}
		}

		public void SetOverlay(bool isOverlay)
		{
			// Nothing is recomputed when the flag is unchanged; on a change both the image and the
			// animator's start color take the new tint.
			if(_isOverlay != isOverlay)
			{
				_isOverlay = isOverlay;

				var color = this.GetOverlayColor();

				if(null != _bustUp)
				{
					_bustUp.color = color;
				}
				if(null != _bustUpDamageAnimator)
				{
					_bustUpDamageAnimator.colorFrom = color;
				}
			}
		}

		protected Color GetOverlayColor()
		{
			// true means overlaid, giving _inactiveOverlayColor (gray by default); false gives
			// white.
			return _isOverlay ? _inactiveOverlayColor : BustUpControl.ActiveOverlayColor;
		}


		/// <summary>
		/// 二つ以上のCompositeAnimatorがアタッチされている場合は、名前で検索して返す
		/// </summary>
		protected OutGame.CompositeAnimator FindBustUpDamageAnimator(string playAnimationName)
		{
			var animators = _bustUp.gameObject.GetComponents<OutGame.CompositeAnimator>();
			// One animator is returned whatever its group; with several, the first whose group
			// equals the name wins; with none or no match the result is null.
			if(1 == animators.Length)
			{
				return animators[0];
			}

			if(1 < animators.Length)
			{
				for(var i = 0; i < animators.Length; i++)
				{
					if(animators[i].group.Equals(playAnimationName))
					{
						return animators[i];
					}
				}
			}

			return null;
		}

		protected void MightReplaceOverwriteAnimatorFromColor()
		{
			if(null == _bustUpDamageAnimator)
			{
				return;
			}

			// Rewrites the damage animator's start color from the current overlay state; nothing
			// happens before Start has found an animator.
			_bustUpDamageAnimator.colorFrom = this.GetOverlayColor();
		}
	}
}
