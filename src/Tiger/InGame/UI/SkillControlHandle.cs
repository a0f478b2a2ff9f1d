/*
 * Forwards every ISkillControl, visibility and pause call to a wrapped control, guarding each call
 * against a null reference. Once the handle is built with null or disposed, setters do nothing and
 * queries return false. This lets SkillControlBundle hand out handles, including its shared empty
 * one, that holders can keep calling after the wiring is torn down, without reaching the control.
 */
using System;
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class SkillControlHandle : ISkillControl , IDisposable , IVisible , IPausable
	{
		/// <summary>
		/// ISkillControlへの参照を持つ.
		/// </summary>
		private	ISkillControl		_control;

		/// <summary>
		/// Accepts null, which is how the bundle's empty handle is built.
		/// </summary>
		public		SkillControlHandle		( ISkillControl target )
		{
			_control = target;
		}

		/// <summary>
		/// Only drops the reference. The control itself is left alive and unchanged.
		/// </summary>
		public		void		Dispose					( )
		{
			_control = null;
		}

		public		void		SetStandbySpriteProvider(IStandbySpriteProvider provider)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetStandbySpriteProvider(provider);
		}

		public		void		SetIcon					(Sprite iconSprite)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetIcon(iconSprite);
		}

		public		void		SetSleep				(bool isSleep)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetSleep(isSleep);
		}

		/// <summary>
		/// Reports false when there is no control, the same default every query here uses.
		/// </summary>
		public		bool		IsSleep					( )
		{
			if( null == _control )
			{
				return false;
			}
			return _control.IsSleep();
		}

		public		void		SetBlindProgress		(bool isBlind)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetBlindProgress(isBlind);
		}

		public		bool		IsBlindProgress			( )
		{
			if( null == _control )
			{
				return false;
			}
			return _control.IsBlindProgress();
		}

		/// <summary>
		/// Both values are forwarded unchanged. The bundle passes 1 and 0 to force a full charge.
		/// </summary>
		public		void		ApplyProgress			(float rate , int count )
		{
			if( null == _control )
			{
				return;
			}
			_control.ApplyProgress(rate , count );
		}

		public		void		Unstandby				()
		{
			if( null == _control )
			{
				return;
			}
			_control.Unstandby();
		}

		public		void		Standby					( )
		{
			if( null == _control )
			{
				return;
			}
			_control.Standby();
		}

		public		bool		IsStandby				( )
		{
			if( null == _control )
			{
				return false;
			}
			return _control.IsStandby();
		}

		public		void		SetOrderNumber			( uint orderNumber )
		{
			if( null == _control )
			{
				return;
			}
			_control.SetOrderNumber(orderNumber);
		}

		public bool IsVisible()
		{
			if( null == _control )
			{
				return false;
			}
			return _control.IsVisible();
		}

		public void SetVisible(bool isVisible)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetVisible(isVisible);
		}

		public bool IsPause()
		{
			if( null == _control )
			{
				return false;
			}
			return _control.IsPause();
		}

		public void SetPause(bool isPause)
		{
			if( null == _control )
			{
				return;
			}
			_control.SetPause(isPause);
		}
	}
}
