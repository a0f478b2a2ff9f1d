/*
 * Click handler for the player's own extra attack. The base is built with the extra title and the
 * owner's action uid, or 0 when there is no extra. The constructor then replaces every click
 * listener with OnRequest. A click asks the battle action processor to ready the extra attack only
 * when CanRequest passes.
 */
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
	public class RequestExtraButtonEvent : InfoPopupButtonEvent
	{
		private Actor _owner;

		private IExtraControl _extraControl;

		public RequestExtraButtonEvent(Button callbackFrom, IExtraControl extra, Actor owner)
			: base(callbackFrom, owner, DBaccessor.CARDSKILLTITLEDEF.Defs.Extra, (uint)((null == owner || !owner.HasExtra) ? 0 : owner.Extra.ActionUid))
		{
			// With no button or no owner, nothing is wired and _owner stays null, so CanRequest
			// would refuse any request.
			if(null == callbackFrom)
			{
				return;
			}
			if(null == owner)
			{
				return;
			}
			if(null == extra)
			{
			}

			_owner = owner;
			_extraControl = extra;

			// Existing listeners are cleared so that this request is the only thing a click
			// triggers.
			callbackFrom.onClick.RemoveAllListeners();
			callbackFrom.onClick.AddListener(OnRequest);
		}

		public override void Dispose()
		{
			_owner = null;
			_extraControl = null;
		}

		//====================================================

		private void OnRequest()
		{
			if(!this.CanRequest())
			{
				return;
			}

			BattleManager.Instance.ActionProcessor.ExtraAttackReady(_owner);
		}

		private bool CanRequest()
		{
			if(null == _owner)
			{
				return false;
			}
			// No request is allowed once the wave can end.
			if(BattleManager.Instance.CanWaveEnd())
			{
				return false;
			}
			if(!_owner.HasExtra)
			{
				return false;
			}
			if(!_owner.Extra.IsExecutable)
			{
				return false;
			}
			if(null != _extraControl)
			{
				// These checks run only when an extra control was given; a sleeping, hidden or
				// paused control blocks the request.
				if(_extraControl.IsSleep() || !_extraControl.IsVisible() || _extraControl.IsPause())
				{
					return false;
				}
			}

			return true;
		}
	}
}
