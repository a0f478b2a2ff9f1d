/*
 * Draws the extra attack card: a type-word image and a card back, both tinted by charge state,
 * plus an effect animator shown while charged. The sleep, charged and visibility states all feed
 * UpdateVisibleObject, which recomputes every part. The setters call it only when the state really
 * changes. Pause is forwarded to the effect animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class ExtraCard : UIExtendBehaviour
	{
		[SerializeField]
		protected Image _typeWord;

		[SerializeField]
		protected Image _cardBack;

		[SerializeField]
		protected OutGame.CompositeAnimator _onChargedAnimator;

		[SerializeField]
		protected Color _chargedOverlayColor = Color.white;

		[SerializeField]
		protected Color _unchargedOverlayColor = Color.gray;

		protected bool _isSleep;

		protected bool _isCharged;

		//====================================================

		protected void Start()
		{
			if(null == _typeWord)
			{
			}

			if(null == _cardBack)
			{
			}

			if(null == _onChargedAnimator)
			{
			}

			// Applies the initial state once, so the images and the effect match the default
			// uncharged, awake flags.
			this.UpdateVisibleObject();
		}

		//====================================================

		public void SetTypeWord(Sprite typeWord)
		{
			if(null != _typeWord)
			{
				_typeWord.sprite = typeWord;
			}
		}

		public void SetCardBack(Sprite cardBack)
		{
			if(null != _cardBack)
			{
				_cardBack.sprite = cardBack;
			}
		}


		public void SetSleep(bool isSleep)
		{
			if(_isSleep != isSleep)
			{
				_isSleep = isSleep;
				this.UpdateVisibleObject();
			}
		}

		public bool IsSleep()
		{
			return _isSleep;
		}

		public void Uncharged()
		{
			// Already uncharged, so no redraw is made.
			if(!_isCharged)
			{
				//changed state
				return;
			}

			_isCharged = false;

			this.UpdateVisibleObject();
		}

		public void Charged()
		{
			// Already charged, so the effect is not restarted.
			if(_isCharged)
			{
				//changed state
				return;
			}

			_isCharged = true;

			this.UpdateVisibleObject();
		}

		public bool IsCharged()
		{
			return _isCharged;
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			this.UpdateVisibleObject();
		}

		protected override void OnChangedPause(bool isPause)
		{
			if(null != _onChargedAnimator)
			{
				_onChargedAnimator.Pause(isPause);
			}
		}


		protected virtual void UpdateVisibleObject()
		{
			// Images show only while the card is awake and its behaviour is visible; the tint is
			// reapplied either way.
			var isOpenUI = !_isSleep && this.IsVisible();

			if(null != _typeWord)
			{
				_typeWord.enabled = isOpenUI;
				_typeWord.color = GetOverlayColor();
			}
			if(null != _cardBack)
			{
				_cardBack.enabled = isOpenUI;
				_cardBack.color = GetOverlayColor();
			}
			if(null != _onChargedAnimator)
			{
				// The effect also needs the charged state; because it is replayed whenever it ends
				// up active, any refresh while charged, such as a visibility change, restarts it.
				_onChargedAnimator.gameObject.SetActive(!_isSleep && _isCharged && this.IsVisible());
				if(_onChargedAnimator.gameObject.activeSelf)
				{
					_onChargedAnimator.Replay();
				}
				else
				{
					_onChargedAnimator.Stop();
				}
			}
		}

		protected Color GetOverlayColor()
		{
			// Charged gives _chargedOverlayColor (white by default); uncharged gives
			// _unchargedOverlayColor (gray by default).
			return _isCharged ? _chargedOverlayColor : _unchargedOverlayColor;
		}
	}
}
