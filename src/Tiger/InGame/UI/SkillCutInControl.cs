/*
 * Plays a skill cut-in by placing a sprite on an Image and fading in an animator group, then
 * raises OnCompleted when the fade-in reports completion. Awake removes this component if no
 * animator group is assigned; otherwise it marks the group and calls Stop. Stop jumps a running
 * animation to its end and clears the sprite, but only if this component set it. OnDestroy repeats
 * that cleanup and removes all listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Tiger.OutGame;
using UniRx;

namespace Tiger.InGame.UI
{
	public class SkillCutInControl : MonoBehaviour
	{
		[SerializeField][Tooltip("UIアニメグループ")]										private CompositeAnimatorGroup animatorGroup;										// UIアニメグループ
		[SerializeField][Tooltip("与えられたスプライトの表示先イメージ")]										private Image attachSpriteTo;															// 与えられたスプライトの表示先イメージ.
				[SerializeField][Tooltip("アニメ終了時イベント.")]	public UnityEvent OnCompleted = new UnityEvent();	// アニメ終了時イベント.
				
		/// <summary>
		/// Tracks the sprite this component set, so DetachSprite clears the Image only when it
		/// placed something there.
		/// </summary>
		private Sprite attachedSprite;		// 現在使用中のスプライト.




		// Unity Event

		private void Awake()
		{
			if( CheckPrerequirement() )
			{
				InitializeAnimators();
				Stop();
			}
			else
			{
				// Destroys only this component, not its GameObject.
				Destroy(this);
			}
		}


		private void OnDestroy()
		{
			DetachSprite();

			attachSpriteTo = null;

			if(null != animatorGroup)
			{
				animatorGroup.Seek(1f, false);
				animatorGroup = null;
			}

			if( OnCompleted != null ) { OnCompleted.RemoveAllListeners(); OnCompleted = null; }
		}




		/// <summary>
		/// カットイン開始.
		/// </summary>
		/// <param name="sprite"></param>
		public void Play(Sprite sprite)
		{
			// The sprite is attached even if it is null. The animation plays whether or not the
			// sprite could be attached.
			TryAttachSprite(sprite);

			TryPlayAnimation();
		}



		/// <summary>
		/// カットイン中止.
		/// </summary>
		public void Stop()
		{
			TryStopAnimation();

			DetachSprite();
		}

		/// <summary>
		/// Reads false when there is no animator group.
		/// </summary>
		public bool IsPlaying { get { return (null == animatorGroup) ? false : animatorGroup.isPlaying.Value; } }




		#region Animation

		private bool TryPlayAnimation()
		{
			if( null == animatorGroup )
			{
				return false;
			}

			// Each Play adds a new completion subscription, tied to the animator group's
			// GameObject through AddTo.
			animatorGroup.FadeIn(false).onComplete.Subscribe(
				(_) => {
					OnAnimationCompleted();
				})
			.AddTo(animatorGroup.gameObject);
			return true;
		}



		private bool TryStopAnimation()
		{
			if( null == animatorGroup )
			{
				return false;
			}

			if( !animatorGroup.isPlaying.Value )
			{
				return false;
			}

			// Seeking to 1 jumps the group to the end of its animation. Nothing happens if it is
			// not playing.
			animatorGroup.Seek(1f, false);
			return true;
		}

		#endregion




		#region Initialization

		private void InitializeAnimators()
		{
			if( null == animatorGroup )
			{
				return;
			}

			animatorGroup.Mark();
		}

		#endregion




		#region 表示スプライト管理

		private bool TryAttachSprite(Sprite sprite)
		{
			if( null == attachSpriteTo )
			{
				return false;
			}

			attachSpriteTo.sprite = sprite;
			attachedSprite = sprite;

			return true;
		}



		private void DetachSprite()
		{
			if( null == attachSpriteTo )
			{
				return;
			}

			// An Image whose sprite was set elsewhere is left untouched.
			if( null != attachedSprite )
			{
				attachSpriteTo.sprite = null;
				attachedSprite = null;
			}
		}

		#endregion




		#region Event receivers

		private void OnAnimationCompleted()
		{
			OnCompleted.Invoke();
		}

		#endregion




		#region Pre-requirements

		private	bool CheckPrerequirement()
		{
			// The animator group is the only hard requirement. A missing target Image still
			// passes, and Play then runs the animation without a sprite.
			if( null == animatorGroup )
			{
				return false;
			}

			if( null == attachSpriteTo )
			{
			}

			return true;
		}

		#endregion
	}
}
