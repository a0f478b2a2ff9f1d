/*
 * Shows a skill's standby badge, an image holding an order-number sprite, together with an effect
 * animator while the skill is on standby. Standby and Unstandby flip _isStandby, refresh
 * visibility, then apply or release the order sprite and replay or stop the effect. Sprites come
 * from the provider given to SetProvider, which must be set before Standby or SetOrderNumber
 * because those call it without a null check. _lastSetOrderNumber caches the number on screen so
 * the same sprite is not fetched again.
 */
using UnityEngine;
using UnityEngine.UI;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
	public class StandbyDecoration : UIExtendBehaviour
	{
		// ############################################################
		#region Construct

		[SerializeField]					protected	Image				_standbyImage;
		[SerializeField]					protected	CompositeAnimator	_standbyEffectAnimator;

		protected	IStandbySpriteProvider				_spriteProvider;
		protected	bool								_isStandby;
		/// <summary>
		/// uint.MaxValue marks no sprite applied, so the next ApplyOrderSprite always sets one.
		/// </summary>
		protected	uint								_lastSetOrderNumber = InvalidOrderNumber;

		protected const uint					InvalidOrderNumber  = uint.MaxValue;

		#endregion




		// ############################################################
		#region MonoBehaviour interface

		protected virtual void	OnDestroy			( )
		{
			_spriteProvider = null;
		}

		/// <summary>
		/// Start calls UpdateVisibleObject so both objects match the standby and visible state from
		/// the first frame.
		/// </summary>
		protected virtual void	Start				( )
		{
			if( null == _standbyImage )
			{
			}

			if( null == _standbyEffectAnimator )
			{
			}

			UpdateVisibleObject();
		}

		#endregion




		// ####################################################################
		#region Implementation of UIExtendBehaviour

		protected override	void	OnChangedVisible	(bool isVisible)
		{
			UpdateVisibleObject();
		}

		protected override	void	OnChangedPause		(bool isPause)
		{
			if( null != _standbyEffectAnimator )
			{
				_standbyEffectAnimator.Pause(isPause);
			}
		}

		#endregion




		// ############################################################
		#region Standby Interface

		public void SetProvider(IStandbySpriteProvider provider)
		{
			_spriteProvider = provider;
		}

		public void Unstandby()
		{
			if( !_isStandby )
			{
				return;
			}

			_isStandby = false;
			UpdateVisibleObject();
			// Visibility is updated first, and then the sprite is cleared so the next Standby
			// fetches it again.
			ReleaseOrderSprite();

			if( null != _standbyEffectAnimator )
			{
				_standbyEffectAnimator.Stop();
			}
		}

		public void Standby()
		{
			if( _isStandby )
			{
				return;
			}

			_isStandby = true;
			UpdateVisibleObject();
			// Standby always begins at order number 0, which the provider maps to its default
			// sprite.
			ApplyOrderSprite(0);

			if( null != _standbyEffectAnimator )
			{
				_standbyEffectAnimator.Replay();
			}
		}

		public bool IsStandby()
		{
			return _isStandby;
		}

		public void SetOrderNumber(uint orderNumber)
		{
			// Order 0 always passes this check, and an invalid non-zero number is ignored. The
			// sprite is updated even when not on standby.
			if( 0 != orderNumber && !_spriteProvider.IsValidOrderNumber(orderNumber) )
			{
				return;
			}

			ApplyOrderSprite(orderNumber);
		}

		#endregion




		// ############################################################
		#region Subroutines

		protected	void		UpdateVisibleObject		( )
		{
			if( null != _standbyImage )
			{
				// Shown only when both on standby and visible, so hiding the UI hides the badge
				// without ending standby.
				_standbyImage.gameObject.SetActive(_isStandby && IsVisible());
			}
			if( null != _standbyEffectAnimator )
			{
				_standbyEffectAnimator.gameObject.SetActive(_isStandby && IsVisible());
			}
		}

		protected	Sprite		GetOrderSprite			( uint number )
		{
			if( null == _spriteProvider )
			{
				return null;
			}

			return _spriteProvider.GetOrderNumberSprite(number);
		}

		protected	void		ApplyOrderSprite		( uint number )
		{
			if( null != _standbyImage )
			{
				// Invalid numbers fall back to 0. If 0 is already applied, the sprite is not
				// fetched again.
				uint applyNumber = _spriteProvider.IsValidOrderNumber(number) ? number : 0;
				if( _lastSetOrderNumber != applyNumber )
				{
					_standbyImage.sprite = GetOrderSprite(applyNumber);
					_lastSetOrderNumber  = applyNumber;
				}
			}
		}

		protected	void		ReleaseOrderSprite		( )
		{
			if( null != _standbyImage )
			{
				_standbyImage.sprite = null;
				_lastSetOrderNumber  = InvalidOrderNumber;
			}
		}

		#endregion
	}
}
