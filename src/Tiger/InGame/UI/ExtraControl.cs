/*
 * Runs one actor's extra attack slot: a button and an ExtraCard. Initialize drops the previous
 * sprite provider and button handler. If the owner has an extra, it loads the card sprites and
 * wires the button. The player's own actor gets a request handler; other actors get an info popup.
 * Sleep, standby, progress rate and visibility are all combined in UpdateVisibleObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class ExtraControl : UIExtendBehaviour, IExtraControl
	{
		[SerializeField]
		protected Button _eventButton;

		[SerializeField]
		protected ExtraCard _card;


		protected ExtraCardSpriteProvider _cardSpriteProvider;

		protected ISkillButtonEvent _eventer;

		protected bool _isSleep;

		protected bool _isStandby;

		protected float _lastSetRate;

		protected virtual void OnDestroy()
		{
			this.ClearResources();
		}

		protected virtual void Start()
		{
			if(null == _eventButton)
			{
			}

			if(null == _card)
			{
			}
		}

		//====================================================

		public void Initialize(Actor owner, bool isMineActor)
		{
			// Clearing comes before the early returns, so an owner with no extra leaves no
			// provider from the previous owner.
			this.ClearResources();

			if(null == owner)
			{
				return;
			}
			if(!owner.HasExtra)
			{
				return;
			}

			if(null == _cardSpriteProvider)
			{
				// ClearResources has just nulled the provider, so a fresh one bound to _card is
				// created for each owner.
				_cardSpriteProvider = new ExtraCardSpriteProvider(_card);
			}
			_cardSpriteProvider.SetRequest(owner.Extra.ActionUid);

			if(null != _eventButton)
			{
				if(isMineActor)
				{
					_eventer = new RequestExtraButtonEvent(_eventButton, this, owner);
				}
				else
				{
					_eventer = new InfoPopupButtonEvent(
						_eventButton,
						owner,
						DBaccessor.CARDSKILLTITLEDEF.Defs.Extra,
						(uint)((null == owner || !owner.HasExtra) ? 0 : owner.Extra.ActionUid)
					);
				}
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

		public void ApplyProgress(float rate)
		{
			// The rate is stored and the view redrawn: for example 0.6 leaves the card uncharged
			// unless on standby, while 1.0 or more charges it.
			_lastSetRate = rate;

			this.UpdateVisibleObject();
		}

		public void Unstandby()
		{
			if(!_isStandby)
			{
				//already changed state
				return;
			}
			_isStandby = false;

			this.UpdateVisibleObject();
		}

		public void Standby()
		{
			if(_isStandby)
			{
				//already changed state
				return;
			}
			_isStandby = true;

			this.UpdateVisibleObject();
		}

		public bool IsStandby()
		{
			return _isStandby;
		}

		protected override void OnChangedVisible(bool isVisible)
		{
			this.UpdateVisibleObject();
		}

		protected override void OnChangedPause(bool isPause)
		{
			if(null != _card)
			{
				_card.SetPause(isPause);
			}
		}

		protected virtual void UpdateVisibleObject()
		{
			if(null != _eventButton)
			{
				// The button accepts clicks only on standby, whatever the rate.
				_eventButton.interactable = _isStandby;
			}

			if(null != _card)
			{
				var isOpenUI = !_isSleep && this.IsVisible();
				// SetVisible is called only when the value differs, so the card's change handler
				// does not run again for nothing.
				if(isOpenUI != _card.IsVisible())
				{
					_card.SetVisible(isOpenUI);
				}
				// Standby forces the charged look; otherwise a stored rate of at least 1 does;
				// anything else is uncharged.
				if(_isStandby)
				{
					_card.Charged();
				}
				else if(1 <= _lastSetRate)
				{
					_card.Charged();
				}
				else
				{
					_card.Uncharged();
				}
			}
		}

		/// <summary>
		/// Called from both Initialize and OnDestroy; the provider is disposed and nulled, and the
		/// button handler is disposed.
		/// </summary>
		protected void ClearResources()
		{
			if(null != _cardSpriteProvider)
			{
				_cardSpriteProvider.Dispose();
				_cardSpriteProvider = null;
			}
			if(null != _eventer)
			{
				_eventer.Dispose();
			}
		}
	}
}
